/*
 * Owns the eight hazard modules as inline serialized objects, initializes them in Start, and
 * drives them from the environment clock. While enabled, it is registered with EnvironmentCore as
 * a time listener. It forwards each minute tick and each day tick to every module in the same
 * fixed order, and each module updates its day log and sets its current chance.
 */
using Sirenix.OdinInspector;
using UnityEngine;

using MelleLio.Engine.Environment;

namespace MelleLio.Game.Mechanics.Hazards
{
    public class HazardsSystem : MonoBehaviour, IEnvironmentTimeListener
    {
        private static HazardsSystem instance;
        /// <summary>
        /// Resolved on first use with FindObjectOfType and cached, so the hazards can be reached
        /// from anywhere once one such component is in the scene.
        /// </summary>
        public static HazardsSystem Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<HazardsSystem>();
                }
                return instance;
            }
        }

        // Hazards modules
        [SerializeField] private HazardMeatStealing hazardMeatStealing;
        /// <summary>
        /// The hazard classes are plain serializable objects, so each module's settings are edited
        /// and stored on this component rather than as separate assets or components.
        /// </summary>
        [SerializeField] private HazardBlizzard hazardBlizzard;
        [SerializeField] private HazardSlipping hazardSlipping;
        [SerializeField] private HazardUnluckyHunter hazardUnluckyHunter;
        [SerializeField] private HazardBrokenWindow hazardBrokenWindow;
        [SerializeField] private HazardAvalanche hazardAvalanche;
        [SerializeField] private HazardRadioAirdrop hazardRadioAirdrop;
        [SerializeField] private HazardRadioCorpse hazardRadioCorpse;

        // Properties
        public HazardMeatStealing HazardMeatStealing => hazardMeatStealing;
        public HazardBlizzard HazardBlizzard => hazardBlizzard;
        public HazardSlipping HazardSlipping => hazardSlipping;
        public HazardUnluckyHunter HazardUnluckyHunter => hazardUnluckyHunter;
        public HazardBrokenWindow HazardBrokenWindow => hazardBrokenWindow;
        public HazardAvalanche HazardAvalanche => hazardAvalanche;
        public HazardRadioAirdrop HazardRadioAirdrop => hazardRadioAirdrop;
        public HazardRadioCorpse HazardRadioCorpse => hazardRadioCorpse;

        [Title("Difficulty Settings")]
        [SerializeField] private string difficultyPropHazardsSystemToggle;


        // Start is called before the first frame update
        void Start()
        {
            // Initialize all modules here
            HazardMeatStealing.Initialize();
            // Modules must be initialized before their minute handlers run: slipping, meat
            // stealing and unlucky hunter all set up in Initialize the scene references or
            // baselines that their handlers read.
            HazardBlizzard.Initialize();
            HazardSlipping.Initialize();
            HazardUnluckyHunter.Initialize(); 
            HazardBrokenWindow.Initialize();
            HazardAvalanche.Initialize();
            HazardRadioAirdrop.Initialize();
            HazardRadioCorpse.Initialize();
        }

        // Here we register at the env core controller
        private void OnEnable()
        {
            // Registration happens on every enable and is paired with deregistration in OnDisable,
            // so a disabled system receives no ticks.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            // The truth test skips deregistration when no live core is available, for example
            // while the scene is being torn down.
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        // Handle modules here ( minutes, hours, days ) 
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance)
        {
            // Every module receives the minute call, including the radio hazards, whose own
            // evaluation happens only on day ticks.
            HazardMeatStealing.HandleHazardMinutes();
            HazardBlizzard.HandleHazardMinutes();
            HazardSlipping.HandleHazardMinutes();
            HazardUnluckyHunter.HandleHazardMinutes();
            HazardBrokenWindow.HandleHazardMinutes();
            HazardAvalanche.HandleHazardMinutes();
            HazardRadioAirdrop.HandleHazardMinutes();
            HazardRadioCorpse.HandleHazardMinutes();
        }

        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance)
        {
            // Day ticks reach all eight modules; the radio hazards make their random roll here.
            HazardMeatStealing.HandleHazardDays();
            HazardBlizzard.HandleHazardDays();
            HazardSlipping.HandleHazardDays();
            HazardUnluckyHunter.HandleHazardDays();
            HazardBrokenWindow.HandleHazardDays();
            HazardAvalanche.HandleHazardDays();
            HazardRadioAirdrop.HandleHazardDays();
            HazardRadioCorpse.HandleHazardDays();
        }

        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance)
        {

        }
    } // HazardsSystem
} // MelleLio.Game.Mechanics.Hazards
