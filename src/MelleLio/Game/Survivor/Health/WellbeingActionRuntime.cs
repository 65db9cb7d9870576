/*
 * Pairs a WellbeingAction with its current stack count. The nested Saveable snapshots the action's
 * id and stack. SetupFromSave restores only the stack, so the caller must match the saved id to
 * Data.
 */
namespace MelleLio.Game.Survivor.Health
{
    public class WellbeingActionRuntime
    {
        public WellbeingAction Data { get; set; }
        public int StackCurrent { get; set; }

        internal WellbeingActionRuntime(WellbeingAction data)
        {
            Data = data;
        }

        #region Save/Config
        public void SetupFromSave(Saveable saveData)
        {
            this.StackCurrent = saveData.stack;
        }

        public class Saveable
        {
            public string id;
            public int stack;

            public Saveable()
            {

            }

            public Saveable(WellbeingActionRuntime original)
            {
                id = original.Data.Id;
                stack = original.StackCurrent;
            }
        }
        #endregion
    }
}
