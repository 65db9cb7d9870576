/*
 * Tracks the enabled weather particle components and, for each one, the ParticleDiscarder volumes
 * that apply to it. Enabling a component adds it to a shared static list, republishes that list as
 * Instances and collects the discarders present at that moment. Disabling it removes it,
 * republishes the list and forgets its volumes, so they are gathered again on the next enable.
 * Volumes that appear later are added only through RegisterVolume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelleLio.Game.Environment
{
    [RequireComponent(typeof(ParticleSystem))]
    public class WeatherParticle : MonoBehaviour
    {
        private static readonly List<WeatherParticle> enabledInstances = new List<WeatherParticle>();

        /// <summary>
        /// Replaced by a new array on each change rather than edited, so a caller looping over an
        /// earlier array sees no change mid-loop.
        /// </summary>
        public static WeatherParticle[] Instances { get; private set; } = new WeatherParticle[0];

        // The volumes inside which this weather's particles are discarded.
        private List<ParticleDiscarder> DiscardVolumes { get; } = new List<ParticleDiscarder>();

        private void OnEnable()
        {
            enabledInstances.Add(this);
            Instances = enabledInstances.ToArray();

            foreach (ParticleDiscarder volume in FindObjectsOfType<ParticleDiscarder>())
            {
                RegisterVolume(volume);
            }
        }

        private void OnDisable()
        {
            enabledInstances.Remove(this);
            Instances = enabledInstances.ToArray();
            DiscardVolumes.Clear();
        }

        public void RegisterVolume(ParticleDiscarder volume)
        {
            // Keeps each volume once, even when it is registered twice.
            if (!DiscardVolumes.Contains(volume))
            {
                DiscardVolumes.Add(volume);
            }
        }

        public void DeregisterVolume(ParticleDiscarder volume)
        {
            DiscardVolumes.Remove(volume);
        }
    }
}
