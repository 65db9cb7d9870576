/*
 * A collider-bound zone that computes its own Temperature each environment minute. It starts from
 * the global temperature evaluation plus a baseline offset scaled by ActualWeight. Static volumes
 * also count registered Fire heaters: fires raise the offset and widen the cold range over which
 * that offset applies. ActualWeight eases toward Weight over ticks, and the result is clamped to
 * 0.1–15. On enable the volume registers with EnvironmentModuleTemperature and EnvironmentCore. It
 * also hands itself to every EnvironmentTempVolumeChild under its parent transform.
 */
using System.Collections.Generic;
using MelleLio.Game.Mechanics.Interactables;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    [RequireComponent(typeof(Collider))]
    public class EnvironmentTempVolume : MonoBehaviour, IEnvironmentTimeListener
    {
        [Title("Component Settings")]
        [SerializeField, InlineEditor] private EnvironmentTempVolumeProfile profile;

        [Title("Priority and weight settings")]
        [SerializeField, Range(0, 2)] private float weight = 1f;
        /// <summary>
        /// Upper bound that the ActualWeight setter clamps to.
        /// </summary>
        [SerializeField, Range(1, 5)] private float actualWeightCap = 1f;

        [Title("Behaviour settings")]
        [SerializeField] private bool isStatic = true;
        /// <summary>
        /// ShowIf only hides these in the inspector. They affect Tick only when isStatic is true.
        /// </summary>
        [SerializeField, ShowIf("isStatic"), Indent(1)] private float weightRisingSpeed;
        [SerializeField, ShowIf("isStatic"), Indent(1)] private float weightDecayingSpeed;
        [SerializeField, ShowIf("isStatic"), Indent(1)] private List<EnviTempVolumeModifier> volumeModifiers;
		
        [SerializeField, ReadOnly, ShowInInspector] 
        public float Temperature { get; private set; }
        [SerializeField, ReadOnly] 
        private float actualWeight = 1f;
        private float WeightVelocity;
        /// <summary>
        /// Remembers which heaters asked for instant heat, so deregistering decrements
        /// HeatsInstantly only for those.
        /// </summary>
        private readonly List<Fire> instantHeaterInstances = new List<Fire>();
        
        
        // ---
        // Getters and Setters
        // ---
        public EnvironmentTempVolumeProfile Profile { get => profile; }

        public float Weight { get => weight; }
        public float ActualWeightCap { get => actualWeightCap; }
        /// <summary>
        /// Clamps to [0, ActualWeightCap]. With a cap of 1, setting 1.3 stores 1 and setting −0.2
        /// stores 0.
        /// </summary>
        public float ActualWeight { get => actualWeight; set => actualWeight = Mathf.Clamp(value, 0, ActualWeightCap); }
        public bool IsStatic { get => isStatic; }
        public float WeightRisingSpeed { get => weightRisingSpeed; }
        public float WeightDecayingSpeed { get => weightDecayingSpeed; }
        public List<EnviTempVolumeModifier> VolumeModifiers { get => volumeModifiers; }
        public List<Fire> HeaterInstances { get; private set; }
        
        // ---
        // Customs - Children
        // ---
        public List<EnvironmentTempVolumeChild> Childs { get; private set; }
        public Fire ParentInstance { get; set; }

        //?-----

        public EnvironmentModuleTemperature TemperatureManager { get; private set; }
        public int InsideBodies { get; private set; }
        public int HeatsInstantly { get; set; }

        // ---
        // Functions
        // ---

        private void OnEnable()
        {
            // Reference Manager
            TemperatureManager = EnvironmentModuleTemperature.Instance;
            TemperatureManager.OnRegisterVolume(this);

            //? [CHANGED] Check if heater instances empty
            if (HeaterInstances == null)
            {
                // Created once and kept across disable and enable, so registered heaters survive
                // re-enabling.
                HeaterInstances = new List<Fire>();
            }

            // Children
            SetupSubVolumes();

            // Register as listener
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        private void OnDisable()
        {
            TemperatureManager.OnUnRegisterVolume(this);
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }

        /// <summary>
        /// Non-static volumes ignore heaters. There is no duplicate check, so registering the same
        /// Fire twice counts it twice in both the list and HeatsInstantly.
        /// </summary>
        public void OnRegisterHeater(Fire heaterInstance, bool heatsInstantly = false)
        {
            // Quit if not static
            if (!IsStatic) return;

            // Adding heater instance
            HeaterInstances.Add(heaterInstance);

            // Adding instant heat
            HeatsInstantly = heatsInstantly ? HeatsInstantly + 1 : HeatsInstantly;
            if (heatsInstantly) instantHeaterInstances.Add(heaterInstance);
        }

        /// <summary>
        /// List.Remove drops only the first match, so each registration needs its own
        /// deregistration.
        /// </summary>
        public void OnDeregisterHeater(Fire heaterInstance)
        {
            // Quit if not static
            if (!IsStatic) return;

            // Removing heater instance
            HeaterInstances.Remove(heaterInstance);

            // Removing instant heat
            if (instantHeaterInstances.Remove(heaterInstance)) HeatsInstantly -=1;
        }

        /// <summary>
        /// Non-static volumes keep actualDelta at 1 and are not clamped, giving global temperature
        /// + BaselineOffset × ActualWeight.
        /// </summary>
        private void Tick()
        {
            // Calculate Base Temperature
            Temperature = TemperatureManager.Evaluate(transform.position, false, 1f);

            //? [NEW] Calculating override temperature change

            float actualDelta = 1;
            float deltaOffset = Profile.BaselineOffset;

            if (IsStatic)
            {
                // Calculating weight change
                float weightTreshold = 0f;

                // The year-mean curve at time 0 serves as the reference cold temperature.
                float min = 
                    TemperatureManager.GlobalProfile.TempYearMean.Evaluate(0f);

                // With a threshold of 0, the weight rises while below Weight and otherwise decays,
                // so it hovers around Weight. Speeds are scaled by frame delta divided by
                // UpdateInterval.
                if (ActualWeight < (Weight - weightTreshold))
                {
                    // Convert second to tick delta
                    ActualWeight += WeightRisingSpeed * (Time.deltaTime / EnvironmentCore.Instance.UpdateInterval);
                }
                else
                {
                    // Convert second to tick delta
                    ActualWeight -= WeightDecayingSpeed * (Time.deltaTime / EnvironmentCore.Instance.UpdateInterval);
                }

                // Calculating baseline Offset gain through number of fires
                deltaOffset += Mathf.Clamp(
                    HeaterInstances.Count * profile.PerFireBaselineOffsetGain, 
                    0, 
                    Profile.MaxFireBaselineOffsetGain);

                // Fire gain is count × per-fire gain, capped. With a baseline of 10, a per-fire
                // gain of 10 and a cap of 10, two fires give 20. Any instant heater replaces the
                // whole offset with 1.
                if (HeatsInstantly > 0)
                {
                    deltaOffset = 1f;
                }

                // Calc actual delta based on min temp
                actualDelta = min - Temperature;
                actualDelta /= min * (Profile.GlobalTempMinMultiplier + 
                    Mathf.Clamp(
                        HeaterInstances.Count * profile.PerFireTempMinMultiplierGain, 
                        0, 
                        Profile.MaxFireTempMinMultiplierGain));
                // actualDelta = clamp01(1 − (min − T) / (min × (multiplier + fire gain))). With
                // min −10, multiplier 1.5 and no fires: T = −10 gives 1, T = −2.5 gives 0.5, and T
                // = 5 gives 0. The offset therefore applies fully in the cold and fades as the
                // global temperature warms.
                actualDelta = Mathf.Clamp01(1 - actualDelta);
            }

            // Adding offsets
            Temperature += deltaOffset * actualDelta * ActualWeight;

            // Clamping if static
            if (IsStatic)
            {
                // Static volumes always end within 0.1–15, whatever the global temperature.
                Temperature = Mathf.Clamp(Temperature, 0.1f, 15f);
            }
        }

        /// <summary>
        /// Needs a parent transform. It searches the parent's whole hierarchy, with inactive
        /// objects excluded by GetComponentsInChildren's default, and appends each child found.
        /// </summary>
        private void SetupSubVolumes()
        {
            if (Childs == null)
            {
                Childs = new List<EnvironmentTempVolumeChild>();
            }

            EnvironmentTempVolumeChild[] childs = transform.parent.GetComponentsInChildren<EnvironmentTempVolumeChild>();

            // Setting up children
            foreach (EnvironmentTempVolumeChild child in childs)
            {
                Childs.Add(child);
                // Gives the child a back-reference to this volume.
                child.OnSetup(this);
            }
        }

        // IEnvironmentTimeListener
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) => Tick();
        /// <summary>
        /// Only the minute event drives Tick. Hour and day events do nothing.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) {}
        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {}
    }
}
