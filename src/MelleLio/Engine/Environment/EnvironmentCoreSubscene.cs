/*
 * Registers with the environment core while enabled. After each game load it gathers every time
 * listener in its own scene, inactive ones too, and forwards minute, hour and day calls to them.
 * Listeners are collected only in OnGameLoaded, so ones added to the scene later get nothing until
 * the next load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    /// <summary>
    /// Relays the environment's time callbacks to the time listeners of a streamed sub-scene, which the core does not tick itself
    /// </summary>
    public class EnvironmentCoreSubscene : MonoBehaviour
    {
        private List<IEnvironmentTimeListener> Listeners { get; set; } = new List<IEnvironmentTimeListener>();

        /// <summary>
        /// When the core does not exist at enable time, registration is skipped and is not tried
        /// again in this class.
        /// </summary>
        private void OnEnable()
        {
            if (EnvironmentCore.Instance != null)
            {
                EnvironmentCore.Instance.RegisterSubscene(this);
            }
        }
        private void OnDisable()
        {
            if (EnvironmentCore.Instance != null)
            {
                EnvironmentCore.Instance.DeregisterSubscene(this);
            }
        }

        public void OnGameLoaded()
        {
            // Clearing first keeps a repeated load from adding the same listeners twice.
            Listeners.Clear();

            foreach (var root in gameObject.scene.GetRootGameObjects())
            {
                Listeners.AddRange(root.GetComponentsInChildren<IEnvironmentTimeListener>(true));
            }
        }

        /// <summary>
        /// Listeners are called in collection order; one that throws stops the rest for that tick.
        /// </summary>
        public void OnEnvironmentMinutePassed(EnvironmentCore enviCoreInstance) => Listeners.ForEach(x => x.OnEnvironmentMinutePassed(enviCoreInstance));
        public void OnEnvironmentHourPassed(EnvironmentCore enviCoreInstance) => Listeners.ForEach(x => x.OnEnvironmentHourPassed(enviCoreInstance));
        public void OnEnvironmentDayPassed(EnvironmentCore enviCoreInstance) => Listeners.ForEach(x => x.OnEnvironmentDayPassed(enviCoreInstance));
    }
}
