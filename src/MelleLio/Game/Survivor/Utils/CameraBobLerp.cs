/*
 * DoBobCycle and DoBobCycleReverse return coroutines that move Progress from 0 to 1, or from 1 to
 * 0, over bobDuration seconds of scaled time. Offset maps Progress onto one sine period. The
 * caller must run the enumerator, for example with StartCoroutine, and read Offset each frame.
 */
using System.Collections;
using UnityEngine;

namespace MelleLio.Game.Survivor.Utils
{
    [System.Serializable]
    public class CameraBobLerp
    {
        [SerializeField] private float bobDuration = 0.5f;
        [SerializeField] private float bobAmount = 0.05f;
        [SerializeField] private float bobMultiplier = 1f;

        public float BobMultiplier { get => bobMultiplier; set => bobMultiplier = value; }

        public bool isBobing { get; private set; }

        private float Progress { get; set; }

        public IEnumerator DoBobCycle()
        {
            return BobCycleTask(0f, 1f);
        }

        public IEnumerator DoBobCycleReverse()
        {
            return BobCycleTask(1f, 0f);
        }

        public float Offset()
        {
            // With the defaults, Progress 0.25 gives sin(π/2) × 0.05 × 1 = 0.05, Progress 0.75
            // gives -0.05, and 0 or 1 give 0.
            return (float)System.Math.Sin(Progress * Mathf.PI * 2f) * bobAmount * bobMultiplier;
        }

        private IEnumerator BobCycleTask(float from, float to)
        {
            isBobing = true;
            for (float time = 0f; time < bobDuration; time += Time.deltaTime)
            {
                Progress = Mathf.Lerp(from, to, time / bobDuration);
                yield return null;
            }
            // Snaps to the end value, because the last frame usually stops short of it. When
            // bobDuration is 0 or less, the loop never runs and Progress is set here at once.
            Progress = to;
            isBobing = false;
        }
    }
}
