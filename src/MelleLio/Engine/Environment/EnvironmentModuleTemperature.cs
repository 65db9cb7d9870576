/*
 * Holds one global temperature and derives position-dependent values from it. Each hourly
 * callback, plus one call in Start, rolls Temperature from the profile's yearly mean curve for the
 * day, its daily curve for the hour, a random jitter and an offset. The daily callback shifts that
 * offset, which takes effect at the next roll. The Evaluate overloads lower the value with
 * altitude and with distance from the world origin, add windchill from the wind module on the same
 * GameObject, or return the temperature of a registered volume that contains the point.
 * OnRegisterVolume and OnUnRegisterVolume maintain the list that the volume-aware overload
 * searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleNo.Engine.Utils;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment {
    // This module handles the environment's temperature
    // Temperature is divided into two categories:
    //      1.Global: is shared among the entire system
    //      2.Local: is a overwrite on the global temperature
    // Temperature is further subdivided into two different subtypes:
    //      a. Temperature is a exact non modified value that overwrites the global temperature
    //      b. Temperature feels like overwrites the final calculated temperature with a improved one that takes other factors into consideration.

    [HideMonoScript]
    public class EnvironmentModuleTemperature:MonoBehaviour, IEnvironmentTimeListener {
        /// <summary>
        /// Instance fills this by searching the scene whenever it is still null.
        /// </summary>
        public static EnvironmentModuleTemperature instance;

        [SerializeField]
        [OnInspectorGUI("DrawTitle")]
        [InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        private EnvironmentTempProfile globalProfile;
        /// <summary>
        /// Added to every rolled temperature; daily callbacks also change it, so its value is not
        /// limited to this inspector range.
        /// </summary>
        [SerializeField]
        [Range(-10, 10)]
        [LabelText("Temperature Mean Curve Offset")]
        private float tempOffset;

        [TitleAttribute("Temperature Volumes Settings")]
        [SerializeField]
        private float volumesUpdateInterval;
        [SerializeField]
        private LayerMask volumesLayer;
        [SerializeField]
        private List<string> volumesAffectedEntityTags = new List<string>();

        [TitleAttribute("Temperature Over Time Settings")]
        [SerializeField]
        private float offsetPerDay;
        [SerializeField]
        private float offsetMinimumLimit;

        public static EnvironmentModuleTemperature Instance {
            get {
                if (instance == null) instance = FindObjectOfType<EnvironmentModuleTemperature>();
                return instance;
            }
        }
        public EnvironmentTempProfile GlobalProfile {
            get => globalProfile;
        }
        public float VolumesUpdateInterval {
            get => volumesUpdateInterval;
        }
        public LayerMask VolumesLayer {
            get => volumesLayer;
        }

        public float TempOffset {
            get => tempOffset;
            set => tempOffset = value;
        }
        public List<EnvironmentTempVolume> VolumeInstances { get; private set; } = new List<EnvironmentTempVolume>();
        public List<string> BodiesTag {
            get => volumesAffectedEntityTags;
        }
        public float Temperature { get; private set; }
        private EnvironmentModuleWind EnviWindInstance { get; set; }

        private void OnEnable() {
            if (VolumeInstances == null) VolumeInstances = new List<EnvironmentTempVolume>();
            if (EnviWindInstance == null) EnviWindInstance = GetComponent<EnvironmentModuleWind>();

            // Registration needs EnvironmentCore.Instance to exist when this component is enabled.
            EnvironmentCore.Instance.RegisterTimeListener(this, gameObject);
        }
        private void OnDisable() {
            // The core may already be destroyed during teardown, so deregistration is skipped in
            // that case.
            if (EnvironmentCore.Instance) {
                EnvironmentCore.Instance.DeregisterTimeListener(this);
            }
        }
        private void Start() {
            // Gives Temperature a value before the first hourly callback; until then it is 0.
            Tick(EnvironmentCore.Instance);
        }

        public float Evaluate(Vector3 position, bool feelsLike = false, float feelsLikeWeight = 1f) {
            // Distance is measured in the XZ plane only. Example: Temperature 10, altitude
            // influence 1 at y = 100 subtracts 5, and centre influence 1 at a distance of 500
            // subtracts 1, giving 4.
            float distanceFromCenter = Vector2.Distance(new Vector2(position.x, position.z), Vector2.zero);
            float temperature = Temperature - GlobalProfile.TempAltitudeInfluence * position.y * 0.05f - GlobalProfile.TempIslandCenterInfluence * distanceFromCenter * 0.002f;
            if (feelsLike) {
                temperature += (EnviWindInstance.EvaluateWindchill(position, temperature) * feelsLikeWeight);
            }

            return temperature;
        }
        public float Evaluate(Vector3 position, bool volumes, bool feelsLike = false, float feelsLikeWeight = 1f) {
            if (!volumes) return Evaluate(position, feelsLike, feelsLikeWeight);

            // Sorting hottest first means that where volumes overlap, the warmest one containing
            // the point is returned. The sorted copy replaces the list, so registration order is
            // lost.
            VolumeInstances = VolumeInstances.OrderByDescending(x => x.Temperature).ToList();
            for (int i = 0; i < VolumeInstances.Count; i++) {
                List<Collider> colliders = new List<Collider>();
                // A volume is tested through its own collider and the collider of each child.
                colliders.Add(VolumeInstances[i].GetComponent<Collider>());
                VolumeInstances[i].Childs.ForEach(x => colliders.Add(x.GetComponent<Collider>()));
                for (int y = 0; y < colliders.Count; y++) {
                    Ray ray = new Ray(position, (colliders[y].bounds.center - position).normalized);

                    // The ray runs from the point toward the collider centre and is 10% longer
                    // than that distance. A hit means the ray reached the surface from outside. A
                    // miss is taken to mean the point is inside, and the volume's temperature is
                    // returned without altitude, distance or windchill adjustment.
                    if (!colliders[y].Raycast(ray, out RaycastHit hit, (colliders[y].bounds.center - position).magnitude * 1.1f)) {
                        return VolumeInstances[i].Temperature;
                    }
                }
            }

            return Evaluate(position, feelsLike, feelsLikeWeight); // If we havent found a volume we just return the base temp
        }
        /// <summary>
        /// Global value only, with no position adjustment; windchill comes from the wind module's
        /// position-free overload.
        /// </summary>
        public float Evaluate(bool feelsLike = false, float feelsLikeWeight = 1f) {
            if (feelsLike) {
                return Temperature + (EnviWindInstance.EvaluateWindchill(Temperature) * feelsLikeWeight);
            } else {
                return Temperature;
            }
        }
        /// <summary>
        /// Only colliders on VolumesLayer within 0.1 units count. Each collider is mapped to the
        /// volume on itself or a parent, several colliders of one volume collapse into one entry,
        /// and colliders with no volume are dropped.
        /// </summary>
        public List<EnvironmentTempVolume> EvaluateVolumes(Vector3 position) {
            List<EnvironmentTempVolume> temperaturezone = new List<Collider>(Physics.OverlapSphere(position, 0.1f, VolumesLayer))
                                                .Select(x => x.GetComponentInParent<EnvironmentTempVolume>())
                                                .Distinct()
                                                .Where(x => x != null)
                                                .ToList();

            return temperaturezone;
        }

        public void OnRegisterVolume(EnvironmentTempVolume tempVolumeInstance) => VolumeInstances.Add(tempVolumeInstance);
        public void OnUnRegisterVolume(EnvironmentTempVolume tempVolumeInstance) => VolumeInstances.Remove(tempVolumeInstance);
        private void Tick(EnvironmentCore coreInstance) {
            // With ClampEnviroDayToMax the yearly curve is sampled at StartingDay plus
            // GameplayDays, otherwise at the core's current day.
            int day = coreInstance.ClampEnviroDayToMax ? coreInstance.StartingDay + coreInstance.GameplayDays : coreInstance.CurrentDay;

            float globalMean = GlobalProfile.TempYearMean.Evaluate(day);
            float daterange = GlobalProfile.TempDay.Evaluate(coreInstance.CurrentHour);
            // Uniform draw between the profile's jitter bounds, made fresh on each tick, so the
            // temperature varies from hour to hour even with fixed curves.
            float gaussian = UnityEngine.Random.Range(GlobalProfile.TempJitterMin, GlobalProfile.TempJitterMax);
            Temperature = globalMean + daterange + gaussian + TempOffset;
        }

        void IEnvironmentTimeListener.OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) {

        }

        void IEnvironmentTimeListener.OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) {
            Tick(enviCoreInstance);
        }

        void IEnvironmentTimeListener.OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) {
            // Example: with an offset of 0, a daily change of -0.5 and a minimum of -3, the offset
            // reaches -3 after six days and stays there. Only the lower bound is enforced.
            tempOffset += offsetPerDay;
            // We clamp so that we cant get too cold (unless someone changes the values)
            if (tempOffset < offsetMinimumLimit) {
                tempOffset = offsetMinimumLimit;
            }
        }
    }
}
