/*
 * Fades a shader-based full-screen effect on a chosen camera. Play builds a material from
 * postEffectShader and a command buffer, each created once and reused. The buffer copies the
 * current image into a screen-sized temporary texture and draws it back through the material after
 * image effects. A coroutine then sets the material's _Weight each frame from the curve scaled by
 * maxWeight, and detaches the buffer when the time runs out. A new Play restarts a running effect
 * instead of being ignored.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Rendering;

namespace MelleLio.Game.Survivor.Effects
{
    public class SurvivorEffectPostBase : MonoBehaviour
    {
        private const string BUFFER_TEMP_ID = "_Effect_Buffer";
        private const string BLUR_TEMP_ID = "_Effect_Blur";
        private const string BUFFER_WEIGHT_ID = "_Weight";
        private const CameraEvent BUFFER_EVENT = CameraEvent.AfterImageEffects;

        [Range(0, 1)]
        public float maxWeight;

        public Camera PostEffectTarget = null;

        [SerializeField]
        private AnimationCurve animationCurve;

        public Shader postEffectShader;

        private Coroutine EffectRoutine { get; set; }

        private Material PostEffectMaterial { get; set; } = null;

        private CommandBuffer PostEffectCommandBuffer { get; set; } = null;

        /// <summary>
        /// Without a target camera the component disables itself, and Play then returns at once.
        /// </summary>
        private void OnEnable()
        {
            if (PostEffectTarget == null)
            {
                enabled = false;
            }
        }

        [Button]
        public void Play(int duration)
        {
            if (!enabled)
            {
                return;
            }

            // Stopping the old coroutine skips its own cleanup, so the buffer is detached here
            // before the new run attaches it again.
            if (EffectRoutine != null)
            {
                StopCoroutine(EffectRoutine);
                DestroyCoroutine();
            }

            EffectRoutine = StartCoroutine(PlayCoroutineTask(duration));
        }

        private IEnumerator PlayCoroutineTask(int duration)
        {
            float time = 0;

            ConstructCommandBuffer();
            while (time < duration)
            {
                // The weight is written at end of frame, and t is taken before time advances, so
                // the first frame uses the curve's start value.
                yield return new WaitForEndOfFrame();
                float t = time / duration;
                float weight = animationCurve.Evaluate(t) * maxWeight;
                time += Time.deltaTime;

                PostEffectMaterial.SetFloat(BUFFER_WEIGHT_ID, weight);
            }

            DestroyCoroutine();
        }

        private void DestroyCoroutine()
        {
            DestroyCommandBuffer();
            EffectRoutine = null;
        }

        private void ConstructCommandBuffer()
        {
            if (PostEffectMaterial == null)
            {
                PostEffectMaterial = new Material(postEffectShader);
            }

            if (PostEffectCommandBuffer == null)
            {
                PostEffectCommandBuffer = new CommandBuffer();
                PostEffectCommandBuffer.name = postEffectShader.name;

                int bufferId = Shader.PropertyToID(BUFFER_TEMP_ID);

                PostEffectCommandBuffer.GetTemporaryRT(bufferId, Screen.width, Screen.height);
                PostEffectCommandBuffer.Blit(BuiltinRenderTextureType.CurrentActive, bufferId);
                PostEffectCommandBuffer.Blit(bufferId, BuiltinRenderTextureType.CameraTarget, PostEffectMaterial);
                PostEffectCommandBuffer.ReleaseTemporaryRT(bufferId);
            }

            // Removing first keeps the camera from holding the reused buffer twice.
            DestroyCommandBuffer();
            PostEffectTarget.AddCommandBuffer(BUFFER_EVENT, PostEffectCommandBuffer);
        }

        private void DestroyCommandBuffer()
        {
            PostEffectTarget.RemoveCommandBuffer(BUFFER_EVENT, PostEffectCommandBuffer);
        }
    }
}
