// Stand-in for Rewired's InputAction: one entry of the action table given to ReInput.Configure.
namespace Rewired
{
    public class InputAction
    {
        public InputAction(string name, InputActionType type, string descriptiveName, string positiveDescriptiveName = null, string negativeDescriptiveName = null, int categoryId = 0, bool userAssignable = true)
        {
            this.name = name;
            this.type = type;
            this.descriptiveName = descriptiveName;
            this.positiveDescriptiveName = positiveDescriptiveName;
            this.negativeDescriptiveName = negativeDescriptiveName;
            this.categoryId = categoryId;
            this.userAssignable = userAssignable;
        }

        /// <summary>
        /// ReInput.Configure sets it to the action's position in the table, from 0; Rewired reads
        /// ids from its Input Manager data.
        /// </summary>
        public int id { get; internal set; }
        public string name { get; }
        public InputActionType type { get; }
        public string descriptiveName { get; }
        public string positiveDescriptiveName { get; }
        public string negativeDescriptiveName { get; }
        internal int categoryId { get; }
        public bool userAssignable { get; }
    }
}
