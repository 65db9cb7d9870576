/*
 * Base behaviour for an interactable that takes hold of the survivor while in use. Initialize
 * caches the survivor's equipment, animator and skills components. It can pause the character and
 * works out a stand-off point, then starts UpdateRoutine. Each frame, until Deinitialize clears
 * SurvivorCoreInstance, UpdateRoutine turns the body and camera toward a look target and eases the
 * survivor to that point. Subclasses call the protected helpers to play animations, sounds and
 * dialogue, and a one-second-minimum animation timer with a counter decides when OnAnimationsOver
 * runs. IsAllowed and GetUnallowedMessage gate use while the hands are overridden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using MelleLio.Audio;
using MelleLio.Engine;
using MelleLio.Game;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Skills;
using MelleLio.Engine.Localization;

namespace MelleLio.Game.Mechanics
{
    [RequireComponent(typeof(InteractionEntity))]
    public class InteractionLogic : MonoBehaviour, ISaveable
    {
        #region Inspector

        [Title("Interaction Logic Base", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private bool interactionUseCharacterPause = true;
        /// <summary>
        /// Only shown when pausing is on; passed to SurvivorCoreInstance.Pause to choose whether
        /// the cursor is used during the pause.
        /// </summary>
        [SerializeField][ShowIf("interactionUseCharacterPause", true)][Indent] private bool interactionUseCursor = true;
        /// <summary>
        /// Localization key for the text GetUnallowedMessage returns when IsAllowed refuses.
        /// </summary>
        public string busyHandsLocaleId = "entity_busyhands";

        [Header("Character Look Target")]
        [SerializeField] private bool interactionUseCameraTarget = false;
        [SerializeField][ShowIf("interactionUseCameraTarget", true)][Indent] private Transform interactionCameraTarget;
        [SerializeField][ShowIf("interactionUseCameraTarget", true)][Indent][ReadOnly] private Vector3 dampCameraVelocity;
        [SerializeField][ShowIf("interactionUseCameraTarget", true)][Indent] private float dampCameraTime = 1.0f;
        [SerializeField][ShowIf("interactionUseCameraTarget", true)][Indent] private float dampCameraMaxSpeed = 50.0f;

        public Transform InteractionCameraTarget { get { return interactionCameraTarget; } }
        public bool InteractionUseCameraTarget { get => interactionUseCameraTarget; protected set => interactionUseCameraTarget = value; }
        public float DampCameraTime { get => dampCameraTime; }
        public float DampCameraMaxSpeed { get => dampCameraMaxSpeed; }
        public Vector3 DampCameraVelocity { get => dampCameraVelocity; }

        [Header("Character Position Target")]
        [SerializeField] private bool interactionUsePositionTarget = false;
        [SerializeField][ShowIf("interactionUsePositionTarget", true)][Indent] private float dampPositionTime;
        [SerializeField][ShowIf("interactionUsePositionTarget", true)][Indent] private float dampPositionMaxSpeed;
        /// <summary>
        /// Holds SmoothDamp's running velocity between frames; UpdateRoutine passes it by ref, so
        /// it must persist across calls for the easing to stay smooth.
        /// </summary>
        [SerializeField][ShowIf("interactionUsePositionTarget", true)][Indent][ReadOnly] private Vector3 dampPositionVelocity;
        [Header("Character Position Target")]
        [SerializeField] private float interactionPositionTargetDistance = 1f;

        public bool InteractionUsePositionTarget { get => interactionUsePositionTarget; protected set => interactionUsePositionTarget = value; }
        public float DampPositionTime { get => dampPositionTime; }
        public float DampPositionMaxSpeed { get => dampPositionMaxSpeed; }
        public Vector3 DampVelocity { get => dampPositionVelocity; }

        /// <summary>
        /// Exposes the character-pause flag; PlayInteractableAnimation starts its timer only when
        /// this is true.
        /// </summary>
        public bool UiUsePanel { get => interactionUseCharacterPause; }
        public bool UseHarvesting { get => useHarvesting; }

        [Space]
        [Header("Harvesting Settings")]
        [SerializeField] private bool useHarvesting = false;
        [SerializeField][ShowIf("useHarvesting", true)][Indent] private List<EquipmentItemStack> harvestableInstance;

        #endregion

        #region MonoBehaviour

        private InteractionEntity interactionEntity;
        /// <summary>
        /// Lazily fetches the required InteractionEntity on first access and caches it.
        /// </summary>
        public InteractionEntity InteractionEntity
        {
            get
            {
                if (interactionEntity == null)
                    interactionEntity = GetComponent<InteractionEntity>();

                return interactionEntity;
            }
        }
        public SurvivorCore SurvivorCoreInstance { get; set; } = null;
        public SurvivorEquipment SurvivorEquipmentInstance { get; set; } = null;
        public SurvivorAnimator SurvivorAnimatorInstance { get; set; }
        public SurvivorSkills SurvivorSkillsInstance { get; set; } = null;

        public Coroutine AnimationRoutine { get; private set; }
        public int AnimationQueue { get; private set; }
        public Vector3 InteractionPositionTarget { get; set; }

        /// <summary>
        /// Must run before any helper that uses the survivor components, since they are only cached
        /// here. The coroutine started at the end keeps running until SurvivorCoreInstance becomes
        /// null.
        /// </summary>
        public virtual void Initialize(SurvivorCore survivorCoreInstance, InteractionLogic parentLogic = null)
        {
            SurvivorCoreInstance = survivorCoreInstance;
            SurvivorEquipmentInstance = survivorCoreInstance.GetComponent<SurvivorEquipment>();
            SurvivorAnimatorInstance = survivorCoreInstance.GetComponent<SurvivorAnimator>();
            SurvivorSkillsInstance = survivorCoreInstance.GetComponent<SurvivorSkills>();

            if (interactionUseCharacterPause)
            {
                SurvivorCoreInstance.Pause(interactionUseCursor);
            }

            if (InteractionUsePositionTarget)
            {
                // The target lies on the line from this object toward the survivor, at the
                // configured distance: object at (0,0,0), survivor at (3,0,4), distance 1 gives
                // direction (0.6,0,0.8) and target (0.6,0,0.8). If both positions coincide, the
                // normalized vector is zero and the target is this object's own position.
                Vector3 dir = (SurvivorCoreInstance.transform.position - transform.position).normalized * interactionPositionTargetDistance;
                InteractionPositionTarget = transform.position + dir;
            }

            StartCoroutine(UpdateRoutine());
        }

        /// <summary>
        /// Cancels a pending animation timer and resets the counter and crouch state here, because
        /// OnAnimationsOver will not run for a stopped timer. Clearing SurvivorCoreInstance
        /// afterwards ends UpdateRoutine at its next loop check.
        /// </summary>
        public virtual void Deinitialize()
        {
            if (AnimationRoutine != null)
            {
                StopCoroutine(AnimationRoutine);
                AnimationRoutine = null;
                AnimationQueue = 0;
                if (SurvivorCoreInstance != null)
                    SurvivorCoreInstance.StateIsCrouch = false;
            }

            if (SurvivorCoreInstance != null && interactionUseCharacterPause)
                SurvivorCoreInstance.UnPause();

            SurvivorCoreInstance = null;
        }

        /// <summary>
        /// Use is refused while the survivor's equipment reports its handheld slot as overridden.
        /// </summary>
        public virtual bool IsAllowed(SurvivorCore survivorCoreInstance)
        {
            return !survivorCoreInstance.SurvivorEquipmentInstance.HandheldOverrided;
        }

        public virtual string GetUnallowedMessage(SurvivorCore survivorCoreInstance)
        {
            return LocalizationManager.GetString(busyHandsLocaleId);
        }

        /// <summary>
        /// Relies on SurvivorEquipmentInstance from Initialize. It adds every configured stack with
        /// its count to the survivor, then destroys this GameObject, so the interactable is
        /// consumed.
        /// </summary>
        public virtual void InitializeHarvesting()
        {
            for (int i = 0; i < harvestableInstance.Count; i++)
            {
                SurvivorEquipmentInstance.CreateAndAddItem(harvestableInstance[i].ItemReference, harvestableInstance[i].Count, false);
            }
            Destroy(gameObject);
        }

        #endregion

        #region Tasks

        /// <summary>
        /// Only one timed animation at a time: a second call while AnimationRoutine is set logs a
        /// warning and returns without playing.
        /// </summary>
        protected void PlayInteractableAnimation(string animationId, float overrideDuration = 0.0f, bool crouched = false)
        {
            if (AnimationRoutine != null)
            {
                Debug.LogWarning("Trying to play animation while one is already playing");
                return;
            }

            SurvivorAnimatorInstance.PlayAnimation(animationId);
            SurvivorCoreInstance.StateIsCrouch = crouched;


            float duration = SurvivorAnimatorInstance.GetAnimationLength(animationId);
            // Overrides at or below 0.1 are ignored: 0.05 keeps the clip length, 2.5 replaces it.
            if (overrideDuration > 0.1f)
                duration = overrideDuration;

            // Without the pause flag no timer runs, so OnAnimationsOver is not reached from this
            // call.
            if (UiUsePanel)
                AnimationRoutine = StartCoroutine(AnimationRoutineTask(duration));
        }
        /// <summary>
        /// Runs when the animation counter returns to zero; the base version clears the crouch
        /// state set by PlayInteractableAnimation.
        /// </summary>
        protected virtual void OnAnimationsOver()
        {
            SurvivorCoreInstance.StateIsCrouch = false;
        }

        protected void PlayInteractableSound(AudioClip soundClip)
        {
            // Plays a one-shot clip at this object's position, at the mixer volume for the
            // environment property.
            AudioSource.PlayClipAtPoint(soundClip, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
        }

        protected void PlayInteractableSound(AudioClip soundClip, float delay)
        {
            // The delayed variants wait in a coroutine on this component, so the sound or dialogue
            // is lost if the object is destroyed or deactivated before the delay ends.
            StartCoroutine(SoundRoutineTask(soundClip, delay));
        }

        protected void PlayInteractableDialogue(DialogueClip subtitleClip)
        {
            SurvivorAudio.Instance.DialoguePlay(subtitleClip, false);
        }

        protected void PlayInteractableDialogue(DialogueClip subtitleClip, float delay)
        {
            StartCoroutine(DialogueRoutineTask(subtitleClip, delay));
        }

        private IEnumerator AnimationRoutineTask(float duration)
        {
            // Waits at least one second: a 0.4 s clip still holds for 1 s.
            duration = duration < 1 ? 1 : duration;
            // The counter rises before the wait and falls after it, and OnAnimationsOver fires
            // only when it reaches zero again.
            AnimationQueue++;

            yield return new WaitForSeconds(duration);

            AnimationQueue--;
            // Clearing the handle here is what lets the next PlayInteractableAnimation call start.
            AnimationRoutine = null;

            if (AnimationQueue == 0)
                OnAnimationsOver();
        }

        private IEnumerator SoundRoutineTask(AudioClip soundClip, float delay)
        {
            yield return new WaitForSeconds(delay);
            AudioSource.PlayClipAtPoint(soundClip, transform.position, AudioManager.GetMixerVolumeFor(AudioManager.PropertyEnvironment));
        }

        private IEnumerator DialogueRoutineTask(DialogueClip subtitleClip, float delay)
        {
            yield return new WaitForSeconds(delay);
            SurvivorAudio.Instance.DialoguePlay(subtitleClip, false);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(transform.position, interactionPositionTargetDistance);
        }

        #endregion

        /// <summary>
        /// Runs once per frame for as long as a survivor is attached; both the rotation and the
        /// position adjustments stop within small thresholds instead of converging exactly.
        /// </summary>
        protected virtual IEnumerator UpdateRoutine()
        {
            while (SurvivorCoreInstance != null)
            {
                if (InteractionUseCameraTarget)
                {
                    // Aims from the survivor's camera to the look target; the body takes only the
                    // yaw of this rotation and the camera container only the pitch.
                    Quaternion targetRotation = Quaternion.LookRotation(InteractionCameraTarget.position - SurvivorCoreInstance.CameraInstance.transform.position);
                    float characterDistance = Quaternion.Angle(SurvivorCoreInstance.transform.rotation, targetRotation);
                    float cameraDistance = Quaternion.Angle(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, targetRotation);

                    // Gaps of 1.5 degrees or less are left alone.
                    if (characterDistance > 1.5f)
                    {
                        // Each step covers DampCameraMaxSpeed × deltaTime × the remaining angle.
                        // With 50 and 0.01 s that is half the gap, so 20° left gives a 10° turn.
                        // Once that factor reaches 1, the turn snaps in one frame.
                        float yRotation = Quaternion.RotateTowards(SurvivorCoreInstance.transform.rotation, targetRotation, DampCameraMaxSpeed * Time.deltaTime * characterDistance).eulerAngles.y;
                        SurvivorCoreInstance.transform.rotation = Quaternion.Euler(0, yRotation, 0);
                    }

                    if (cameraDistance > 1.5f)
                    {
                        float xRotation = Quaternion.RotateTowards(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, targetRotation, DampCameraMaxSpeed * Time.deltaTime * cameraDistance).eulerAngles.x;
                        // Rebuilt from the x angle alone, so the camera container keeps no yaw or
                        // roll of its own.
                        SurvivorCoreInstance.CameraContainerInstance.transform.localRotation = Quaternion.Euler(xRotation, 0, 0);
                    }
                }

                // Movement stops once the survivor is within 0.05 units of the target.
                if (InteractionUsePositionTarget && Vector3.Distance(SurvivorCoreInstance.transform.position, InteractionPositionTarget) > 0.05f)
                {
                    SurvivorCoreInstance.transform.position = Vector3.SmoothDamp(SurvivorCoreInstance.transform.position, InteractionPositionTarget, ref dampPositionVelocity, DampPositionTime, DampPositionMaxSpeed, Time.deltaTime);
                }

                // Waits until the end of each frame before the next pass.
                yield return new WaitForEndOfFrame();
            }
        }

        #region ISaveable
        /// <summary>
        /// Empty save hooks that subclasses override to store or restore state.
        /// </summary>
        public virtual void OnGameLoaded() { }
        public virtual void OnGameSaving() { }
        #endregion
    }
}
