/*
 * Plays a timed camera offset effect. Play starts a coroutine that runs for the given number of
 * seconds. Each frame it samples two curves at normalized time, scales them by maxWeight and adds
 * the result to the parent SurvivorCore's CameraOffset. A call made while a run is active is
 * ignored.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Effects
{
    public class SurvivorEffectCameraBase : MonoBehaviour
    {
        [SerializeField]
        [Range(0, 1)]
        private float maxWeight;

        [SerializeField]
        private AnimationCurve animationCurveWeightX;

        [SerializeField]
        private AnimationCurve animationCurveWeightY;

        public float MaxWeight => maxWeight;
        public AnimationCurve AnimationCurveWeightX => animationCurveWeightX;
        public AnimationCurve AnimationCurveWeightY => animationCurveWeightY;

        private Coroutine EffectRoutine { get; set; }

        private SurvivorCore SurvivorCoreInstance { get; set; }

        /// <summary>
        /// The parent lookup is repeated on every enable. Clearing EffectRoutine lets Play start
        /// again after a disable has stopped the coroutine midway.
        /// </summary>
        private void OnEnable()
        {
            SurvivorCoreInstance = GetComponentInParent<SurvivorCore>();
            EffectRoutine = null;
        }

        [Button]
        public void Play(int duration)
        {
            if (EffectRoutine != null)
            {
                return;
            }

            EffectRoutine = StartCoroutine(PlayCoroutineTask(duration));
        }

        private IEnumerator PlayCoroutineTask(int duration)
        {
            for (float time = 0; time < duration; time += Time.deltaTime)
            {
                yield return null;
                // t runs from 0 toward 1. With duration 4, one second in gives t = 0.25.
                float t = time / duration;
                float xWeight = animationCurveWeightX.Evaluate(t) * maxWeight;
                float yWeight = animationCurveWeightY.Evaluate(t) * maxWeight;
                if (SurvivorCoreInstance != null)
                {
                    SurvivorCoreInstance.CameraOffset += new Vector2(xWeight, yWeight);
                }
            }

            EffectRoutine = null;
        }
    }
}
