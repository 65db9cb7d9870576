using MelleLio.Engine.Saves;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    /// <summary>
    /// Rolls for an aurora once a day at noon and blocks further rolls for a number of days after
    /// one appears.
    /// </summary>
    [HideMonoScript]
    public class EnvironmentModuleAurora : MonoBehaviour, IEnvironmentTimeListener
    {
        public static EnvironmentModuleAurora Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<EnvironmentModuleAurora>();
                }

                return instance;
            }
        }
        #region Proeprties
        /// <summary>
        /// Gets the target enviro sky we'll be changing.
        /// </summary>
        public EnviroSky TargetEnviroSky => targetEnviroSky;
        /// <summary>
        /// Gets the setting for the Aurora Apparition Chance at every dawn, expressed in a 0-1 range. Can be changed at any time
        /// </summary>
        public float AuroraApparitionChance => auroraApparitionChance;
        /// <summary>
        /// Gets the setting describing the number of days in between potential aurora apparitions
        /// </summary>
        public int AuroraApparitionCooldown => auroraApparitionCooldown;
        /// <summary>
        /// Gets the setting for the final value the Aurora's emission will transition to once visible.
        /// <para>Needs to supplied within a 0-1 range, but can and will be treated as a percentage value.</para>
        /// </summary>
        public float AuroraTargetEmission => auroraTargetEmission;
        /// <summary>
        /// Gets a value indicating whether the Aurora can appear in-game
        /// </summary>
        public bool AuroraAvailable { get; private set; }
        public int DaysSinceAurora { get; private set; }
        #endregion

        public EnvironmentCore EnviCoreInstance { get; private set; }

        /// <summary>
        /// The core is taken from the same GameObject.
        /// </summary>
        private void OnEnable()
        {
            if (EnviCoreInstance == null)
            {
                EnviCoreInstance = GetComponent<EnvironmentCore>();
            }
        }
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
        }
        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {
            // CurrentHour is the time after the whole step, so the roll happens only on calls
            // where that final hour is 12.
            if (enviCoreInstance.CurrentHour == 12)
            {
                // Needs both a successful roll and the cooldown to have passed; a chance of 0
                // never spawns.
                var spawnAurora = UnityEngine.Random.Range(0f, 1f) < auroraApparitionChance && AuroraAvailable;

                // A failed roll also sets the intensity to 0, clearing any aurora from the
                // previous noon.
                targetEnviroSky.auroraIntensity = spawnAurora ? auroraTargetEmission : 0f;
                if (spawnAurora)
                {
                    DaysSinceAurora = 0;
                    AuroraAvailable = false;
                }
            }
        }
        /// <summary>
        /// AuroraAvailable starts false, so even the first aurora waits for at least one day tick.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            DaysSinceAurora++;

            // With a cooldown of 3, an aurora on one day allows the next roll after three day
            // ticks.
            if (DaysSinceAurora >= auroraApparitionCooldown)
            {
                AuroraAvailable = true;
            }
        }

        public static EnvironmentModuleAurora instance;
        [SerializeField, OnInspectorGUI("DrawTitle", append: false)]
        private EnviroSky targetEnviroSky = null;
        [SerializeField, Title("Aurora Settings"), Range(0, 1f), LabelText("Aurora Appariton Chance (In %)")]
        private float auroraApparitionChance = .5f;
        [SerializeField, Range(0, 14), LabelText("Aurora Appariton Cooldown (In Days)")]
        private int auroraApparitionCooldown = 1;
        [SerializeField, Range(0, 1)]
        private float auroraTargetEmission = 1f;
    }
}
