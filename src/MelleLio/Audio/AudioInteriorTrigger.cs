/*
 * Relays a collider entering or leaving this trigger to the AudioListenerInteriorMixer on that
 * collider's object or its children, calling EnterInterior on entry and ExitInterior on exit;
 * colliders without one are ignored.
 */
using UnityEngine;

namespace MelleLio.Audio
{
    public class AudioInteriorTrigger : MonoBehaviour
    {
        private void OnTriggerEnter(Collider other)
        {
            var listener = other.GetComponentInChildren<AudioListenerInteriorMixer>();
            if (listener == null)
            {
                return;
            }

            listener.EnterInterior();
        }

        private void OnTriggerExit(Collider other)
        {
            var listener = other.GetComponentInChildren<AudioListenerInteriorMixer>();
            if (listener == null)
            {
                return;
            }

            listener.ExitInterior();
        }
    }
}
