/*
 * Works day by day. Whenever the logged day count equals DaysToLog, it draws one random number,
 * uses ChanceFulfilled when the draw is below ChanceToTrigger and ChanceDefault otherwise, then
 * clears the log. On any other day the default chance stays in place.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Health;

namespace MelleLio.Game.Mechanics.Hazards
{
    [System.Serializable]
    [FoldoutGroup("Hazard Radio Corpse")]
    public sealed class HazardRadioCorpse : HazardBase
    {
        [ShowIf("enabled")]
        [Space]
        [SerializeField, Range(0, 1)] private float chanceToTrigger;

        // Properties
        public float ChanceToTrigger => chanceToTrigger;

        // Hazard initialization
        internal override void Initialize()
        {
            base.Initialize();
        }

        // Hazard implementation
        internal override void HandleHazardDays()
        {
            base.HandleHazardDays();
            if (ActualDaysLogged == null) return;

            // Evaluate if
            if (ActualDaysLogged.Count == DaysToLog)
            {
                // The draw spans 0 to 1; a ChanceToTrigger of 0.25 passes on roughly a quarter of
                // draws.
                bool hazardConditionOkay = UnityEngine.Random.Range(0f, 1f) < ChanceToTrigger;
                if (hazardConditionOkay)
                {
                    ActualChance = ChanceFulfilled;
                }
                else
                {
                    ActualChance = ChanceDefault;
                }
                // Because the log is cleared after each roll, the next roll needs DaysToLog new
                // entries.
                ActualDaysLogged.Clear(); // Ready days data for next penalty
            }
            else
            {
                ActualChance = ChanceDefault; // = reset
            }
        }
    }
}
