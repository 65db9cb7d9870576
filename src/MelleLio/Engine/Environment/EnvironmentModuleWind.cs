/*
 * Produces the current wind state and feeds it to the wind effect, the audio mixer and windchill
 * queries. Tick rebuilds the shared EnvironmentWindData once per environment hour. It uses the
 * current weather condition's wind profile when one is set, and the default profile otherwise.
 * Update then eases the NM_Wind target's turbulence toward a value derived from that speed every
 * frame. Evaluate(position) copies the shared data and lowers its weight when geometry upwind
 * shelters the point. The windchill methods turn speed times weight into a temperature penalty.
 * OnEnable needs an EnvironmentModuleWeather on the same GameObject and an existing
 * EnvironmentCore to register with.
 */
using System;
using MelleLio.Audio;
using MelleLio.Engine.Environment;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    // Holds the wind properties
    [HideMonoScript]
    public class EnvironmentModuleWind : MonoBehaviour, IEnvironmentTimeListener
    {

        // ---
        // Static Variables
        // ---

        public static EnvironmentModuleWind instance;

        /// <summary>
        /// Lazily locates the component with FindObjectOfType on first access and caches it in the
        /// public field. It stays null if no instance is active in the scene.
        /// </summary>
        public static EnvironmentModuleWind Instance {
            get {
                if (instance == null) {
                    // Search instance
                    instance = FindObjectOfType<EnvironmentModuleWind>();
                }
                
                return instance;
            }
        }

        // ---
        // Custom Variables
        // ---

        [Title("ENVIRONMENT MODULE - WIND")]
        [SerializeField, InlineEditor] private EnvironmentWindProfile windDefaultProfile;
        /// <summary>
        /// Bounds, in degrees, the random direction offset added each tick. With 180, a jitter
        /// range wider than ±180 is cut back to ±180.
        /// </summary>
        [SerializeField, Min(0f)] private float windJitterClamp = 180f;

        //?-----

        [Title("Wind Dynamic Force")]
        [SerializeField] private LayerMask windDynamicsLayerMask;

        //?-----

        [Title("Windchill Settings")]
        [SerializeField, Range(0.1f, 2f)] private float windChillTemperatureWeight = 1f;
        /// <summary>
        /// Both weights multiply their input inside ComputeWindchill before the clamp and scaling
        /// are applied.
        /// </summary>
        [SerializeField, Range(0.1f, 2f)] private float windChillSpeedWeight = 1f;

        //?-----

        [Title("Smooth Damping Settings")]
        [SerializeField] private float dampSmooth = 1f;
        [SerializeField] private float dampSpeed = 1f;
        public float DampSpeedVelocity;

        [SerializeField, ReadOnly] private float dampTurbulenceVelocity;
        [SerializeField, ReadOnly] private float dampRotationVelocity;
        /// <summary>
        /// SmoothDamp velocity state for the turbulence easing in Update. It must persist between
        /// frames, so it is a field and not a local.
        /// </summary>
        public float DampSpeedVelocity2;

        //?-----

        [Title("Component Setup")]
        [SerializeField] private NM_Wind windTarget;

        // ---
        // Customs - Getters and Setters
        // ---

        public EnvironmentModuleWeather EnviWeatherInstance {get; private set;}

        //?----- Settings

        public EnvironmentWindProfile WindDefaultProfile {get => windDefaultProfile;}
        public float WindJitterClamp {get => windJitterClamp;}

        public LayerMask WindDynamicsLayerMask {get => windDynamicsLayerMask;}

        //?-----

        public float DampSmooth {get => dampSmooth;}
        public float DampSpeed {get => dampSpeed;}

        public float DampTurbulenceVelocity {get => dampTurbulenceVelocity;}
        public float DampRotationVelocity {get => dampRotationVelocity;}

        //?----- Realtime

        public EnvironmentWindProfile WindCurrentProfile {get; private set;}
        /// <summary>
        /// Shared mutable state written only by Tick. Evaluate() hands out this same reference, so
        /// callers see later ticks' changes. Evaluate(position) works on a copy instead.
        /// </summary>
        private EnvironmentWindData WindCurrentData {get; set;}
    
        //?-----

        public NM_Wind WindTarget {get => windTarget;}
        
        // ---
        // MonoBehaviour Functions
        // ---

        private void OnEnable()
        {
            // Get modules
            EnviWeatherInstance = GetComponent<EnvironmentModuleWeather>();
            
            // Presettings
            WindCurrentProfile = windDefaultProfile;

            // New instance
            WindCurrentData = new EnvironmentWindData();

            // Register as listener
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }

        /// <summary>
        /// Deregistering only when the core still exists avoids touching it when it has already
        /// gone, for example during scene teardown.
        /// </summary>
        private void OnDisable()
        {
            if (EnvironmentCore.Instance)
            {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }
    
        /// <summary>
        /// Runs after OnEnable has set the profile and the weather reference. It fills
        /// WindCurrentData so the wind is valid before the first hour event arrives.
        /// </summary>
        private void Start()
        {
            // Update Tick
            Tick();
        }

        //? [NEW] Additional update
        private void Update()
        {
            // The effect's speed is pinned at 30 every frame. Only turbulence carries the
            // simulated wind strength.
            windTarget.WindSpeed = 30f;
            // The turbulence target is speed/55 clamped to [0.13, 1]. A speed of 33 gives 0.6, 5
            // gives 0.09 raised to 0.13, and 70 gives 1. SmoothDamp uses DampSmooth as the
            // smoothing time and DampSpeed as the maximum rate.
            windTarget.Turbulence = Mathf.SmoothDamp(windTarget.Turbulence, Mathf.Clamp(WindCurrentData.WindSpeed / 55, 0.13f, 1f), ref DampSpeedVelocity2, DampSmooth, DampSpeed);
            
            // Volume reaches full at turbulence 0.7 or more. A turbulence of 0.35 gives 0.5.
            AudioManager.SetMixerVolumeFor("WindVolume", Mathf.Clamp01(windTarget.Turbulence / 0.7f));
        }

        // ---
        // Customs - Functions
        // ---

        public EnvironmentWindData Evaluate() 
        {
            // Return current wind data
            return WindCurrentData;
        }

        /// <summary>
        /// Returns a copy so the per-position weight never leaks into the shared data. The ray is
        /// cast from the position toward the side the wind blows from, up to WindShelterRange,
        /// against windDynamicsLayerMask, and trigger colliders count as cover.
        /// </summary>
        public EnvironmentWindData Evaluate(Vector3 position)
        {
            // Copy object
            EnvironmentWindData windData = new EnvironmentWindData(WindCurrentData);

            RaycastHit hit;
            // Adds 180 degrees to the wind direction and rotates forward around Y. A WindDirection
            // of 90 gives a yaw of 270, so the ray points along −X.
            Vector3 direction = Quaternion.Euler(0, windData.WindDirection + 180f, 0) * Vector3.forward;

            if (Physics.Raycast(position, direction, out hit, WindCurrentProfile.WindShelterRange, windDynamicsLayerMask, QueryTriggerInteraction.Collide))
            {
                float distance = Vector3.Distance(position, hit.point);
                // Weight grows with the distance to the cover and is full from half the range
                // onward. With a range of 10, a hit at 3 gives 0.6, and a hit at 5 or farther
                // gives 1.
                windData.WindWeight = Mathf.Clamp01(2f * distance / WindCurrentProfile.WindShelterRange);
            }
            else
            {
                // No cover within range means full exposure.
                windData.WindWeight = 1f;
            }

            // Return output
            return windData;
        }

        /// <summary>
        /// Position-aware variant: sheltered points get a weaker chill because speed is scaled by
        /// the raycast weight.
        /// </summary>
        public float EvaluateWindchill(Vector3 position, float temperature)
        {
            EnvironmentWindData data = Evaluate(position);
            
            // Calculate wind chill hazard
            return ComputeWindchill(temperature, data.WindSpeed * data.WindWeight);
        }

        /// <summary>
        /// Position-free variant: uses the shared data, whose weight Tick sets to 1.
        /// </summary>
        public float EvaluateWindchill(float temperature)
        {
            EnvironmentWindData data = Evaluate();

            // Calculate wind chill hazard
            return ComputeWindchill(temperature, data.WindSpeed * data.WindWeight);
        }

        private float ComputeWindchill(float temperature, float windSpeed)
        {
            // The weighted temperature is clamped to [−100, −1], so even warm air yields at least
            // a −1 factor. It is then scaled by weighted speed/100. With weights of 1: 5° at speed
            // 40 gives −1 × 0.4 = −0.4, and −20° at speed 50 gives −10.
            return Mathf.Clamp(temperature * windChillTemperatureWeight, -100, -1) * (windSpeed * windChillSpeedWeight / 100);
        }

        /// <summary>
        /// Resets to the default profile first, so a weather condition without a wind profile falls
        /// back to it. Speed is recomputed from scratch. Direction is replaced only when the
        /// profile overrides it; otherwise the clamped jitter accumulates onto the previous value
        /// as a random walk and may leave [0, 360), which Quaternion.Euler accepts.
        /// </summary>
        private void Tick()
        {
            // Destory Info
            WindCurrentProfile = windDefaultProfile;

            // Overwriting profile
            if (EnviWeatherInstance.CurrentWeatherCondition && EnviWeatherInstance.CurrentWeatherCondition.WindProfile != null)
            {
                // The condition's wind profile replaces the default for this tick only.
                WindCurrentProfile = EnviWeatherInstance.CurrentWeatherCondition.WindProfile;
            }

            // Calculate Again
            WindCurrentData.WindSpeed = WindCurrentProfile.WindSpeed;
            // Speed is the profile speed plus a uniform draw in [WindJitter.x, WindJitter.y]. A
            // speed of 30 with jitter (−5, 20) yields 25 to 50.
            WindCurrentData.WindSpeed += UnityEngine.Random.Range(
                WindCurrentProfile.WindJitter.x, 
                WindCurrentProfile.WindJitter.y);

            //?-----

            if (WindCurrentProfile.WindOverrideDirection)
            {
                // Overwrite Direction
                WindCurrentData.WindDirection = WindCurrentProfile.WindDirection;
            }

            // Add & Clamp Wind Direction
            WindCurrentData.WindDirection += Mathf.Clamp(
                UnityEngine.Random.Range(
                    WindCurrentProfile.WindDirectionJitter.x, 
                    WindCurrentProfile.WindDirectionJitter.y), 
                -WindJitterClamp, 
                WindJitterClamp);

            //?-----

            // Wind weight is hardcoded currently
            WindCurrentData.WindWeight = 1f;
        }

        // IEnvironmentTimeListener
        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) => Tick();
        /// <summary>
        /// Minute and day events are ignored, so wind only changes hourly.
        /// </summary>
        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) {}
        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {}
    }
}
