/*
 * Moves the player's first-person body each frame. Update reads look, crouch, sprint and movement
 * input and drives the CharacterController. From what actually moved, it feeds step sounds, head
 * bob, the animator, session stats and fall damage. LateUpdate then turns the per-frame offsets
 * into the camera's local pose. Sibling modules on the same GameObject are fetched by GetComponent
 * on first use and cached, and the static accessors reach them through the instance
 * FindObjectOfType finds. Pause and UnPause gate Update and set the cursor.
 */
using MelleLio.Engine;
using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Audio;
using MelleLio.Game.Survivor.Building;
using MelleLio.Game.Survivor.Crafting;
using MelleLio.Game.Survivor.Equipment;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Skills;
using MelleLio.Game.Survivor.Utils;
using Sirenix.OdinInspector;
using UnityEngine;
using Action = MelleLio.Game.Survivor.Health.Action;

namespace MelleLio.Game.Survivor
{
    [HideMonoScript]
    [RequireComponent(typeof(CharacterController))]
    public class SurvivorCore : MonoBehaviour, ISaveable
    {
        #region Inspector

        [Title("Camera Settings", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private Camera cameraInstance;
        /// <summary>
        /// Pitch pivot: Update rewrites only its local X rotation, clamped to ±90°, while yaw turns
        /// the whole body.
        /// </summary>
        [SerializeField] private Transform cameraContainerInstance;
        [SerializeField] private float cameraSensitivity = 1f;
        [SerializeField] private bool invertCameraX;
        [SerializeField] private bool invertCameraY;
        [SerializeField] private CameraBobLerp cameraWalkBob = new CameraBobLerp();
        [SerializeField] private CameraMouseLook cameraMouseLook = new CameraMouseLook();

        [Title("Movement Settings", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private bool sprintIsToggle;
        [SerializeField] private bool crouchIsToggle;
        /// <summary>
        /// Speeds are in metres per second and Update picks one each frame; sprintSpeed is further
        /// multiplied by SurvivorEquipmentInstance.ClothingGetSprint().
        /// </summary>
        [SerializeField] private float walkSpeed = 3f;
        [SerializeField] private float sprintSpeed = 5f;
        [SerializeField] private float crouchSpeed = 1.5f;
        /// <summary>
        /// These metres are taken off the camera height on every crouched frame, since LateUpdate
        /// clears the height offset each frame.
        /// </summary>
        [SerializeField] private float crouchCameraDrop = 0.6f;
        [SerializeField] private float gravity = 9.81f;
        [SerializeField] private float stepLength = 0.8f;
        [SerializeField] private float fallDamageHeight = 2f;
        [SerializeField] private string sessionTrackingOnDistance;

        [Title("Body Settings", titleAlignment: TitleAlignments.Left)]
        [SerializeField] private Transform rightHand;
        [SerializeField] private Transform leftHand;
        [SerializeField] private Action climbingHealthAction;
        [SerializeField] private Action fallingHealthAction;

        #endregion

        #region Properties

        private static SurvivorCore instance;
        public static SurvivorCore Instance
        {
            get
            {
                // Unity's == null is also true for a destroyed object, so a replaced survivor is
                // looked up again.
                if (instance == null)
                {
                    instance = FindObjectOfType<SurvivorCore>();
                }
                return instance;
            }
        }

        public static SurvivorHealth InstanceHealthModule => Instance.SurvivorHealthInstance;
        public static SurvivorEquipment InstanceEquipmentModule => Instance.SurvivorEquipmentInstance;
        public static SurvivorCraft InstanceCraftModule => Instance.Module(ref Instance.survivorCraft);
        public static SurvivorBuilding InstanceBuildModule => Instance.Module(ref Instance.survivorBuilding);
        public static SurvivorSkills InstanceSkillModule => Instance.Module(ref Instance.survivorSkills);
        public static SurvivorMapping InstanceMappingModule => Instance.Module(ref Instance.survivorMapping);

        private SurvivorHealth survivorHealth;
        private SurvivorEquipment survivorEquipment;
        private SurvivorAudio survivorAudio;
        private SurvivorAnimator survivorAnimator;
        private SurvivorCraft survivorCraft;
        private SurvivorBuilding survivorBuilding;
        private SurvivorSkills survivorSkills;
        private SurvivorMapping survivorMapping;
        private CharacterController movementCharacterController;

        public SurvivorHealth SurvivorHealthInstance => Module(ref survivorHealth);
        public SurvivorEquipment SurvivorEquipmentInstance => Module(ref survivorEquipment);
        public SurvivorAudio SurvivorAudioInstance => Module(ref survivorAudio);
        public SurvivorAnimator CharacterAnimationModule => Module(ref survivorAnimator);
        public CharacterController MovementCharacterController => Module(ref movementCharacterController);

        public Camera CameraInstance => cameraInstance;
        public Transform CameraContainerInstance => cameraContainerInstance;
        public CameraBobLerp CameraWalkBob => cameraWalkBob;
        public CameraMouseLook CameraMouseLook => cameraMouseLook;
        public float CameraSensitivity { get => cameraSensitivity; set => cameraSensitivity = value; }
        public bool InvertCameraX { get => invertCameraX; set => invertCameraX = value; }
        public bool InvertCameraY { get => invertCameraY; set => invertCameraY = value; }
        public bool SprintIsToggle { get => sprintIsToggle; set => sprintIsToggle = value; }
        public bool CrouchIsToggle { get => crouchIsToggle; set => crouchIsToggle = value; }
        public Action ClimbingHealthAction => climbingHealthAction;

        // Camera offsets for this frame (degrees; metres): callers add to them every frame,
        // LateUpdate applies them to the camera and clears them.
        public Vector2 CameraOffset { get; set; }
        public float ActualCameraHeightOffset { get; set; }

        public bool Paused { get; private set; }
        /// <summary>
        /// While this is true sprinting is blocked, but a toggled sprint stays toggled for when it
        /// clears.
        /// </summary>
        public bool SprintingPaused { get; set; }
        /// <summary>
        /// Update changes this only on a crouch press or release, so another script can set it in
        /// between.
        /// </summary>
        public bool StateIsCrouch { get; set; }

        /// <summary>
        /// DbgDisableFallDamage skips the damage but the fall is still tracked; DbgSuperSpeed
        /// replaces every other speed, crouch included, with DbgSuperSpeedValue.
        /// </summary>
        public bool DbgDisableFallDamage { get; set; }
        public bool DbgSuperSpeed { get; set; }
        public float DbgSuperSpeedValue { get; set; }

        private Vector3 CameraBaseLocalPosition { get; set; }

        // The fall: vertical speed, and the height it started from (none while on the ground); the way walked not yet counted.
        private float VerticalSpeed { get; set; }
        /// <summary>
        /// Negative infinity means not falling: FallStartHeight minus any y stays negative
        /// infinity, which never exceeds fallDamageHeight.
        /// </summary>
        private float FallStartHeight { get; set; } = float.NegativeInfinity;
        /// <summary>
        /// Holds the fraction of a metre not yet sent to the stats.
        /// </summary>
        private float WalkedDistance { get; set; }
        private float StepProgress { get; set; }
        private bool SprintToggled { get; set; }

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            if (cameraInstance != null)
            {
                CameraBaseLocalPosition = cameraInstance.transform.localPosition;
            }
        }

        // Looking by the mouse, crouching and sprinting, walking by the movement axes with gravity, the steps' sounds and head bob,
        // the distance walked, and a fall's damage on landing: not while paused or while something else moves the body.
        private void Update()
        {
            if (Paused || !MovementCharacterController.enabled)
            {
                // Forget any fall begun before the pause, or before something else moved the body,
                // so that a later landing is not measured from that old height.
                FallStartHeight = float.NegativeInfinity;
                return;
            }

            Vector2 turn = cameraMouseLook.LookRotation(new Vector2(Control.ListenAxis("virtualmouse_horizontal"), Control.ListenAxis("virtualmouse_vertical")) * cameraSensitivity);
            transform.Rotate(new Vector3(0f, invertCameraX ? -turn.x : turn.x, 0f));
            // DeltaAngle maps the stored 0..360 angle to -180..180 (for example, 350 becomes -10)
            // so the clamp works; subtracting turn.y makes a positive turn lower X, which tilts
            // the view up.
            float pitch = Mathf.DeltaAngle(0f, cameraContainerInstance.localRotation.eulerAngles.x) - (invertCameraY ? -turn.y : turn.y);
            cameraContainerInstance.localRotation = Quaternion.Euler(Mathf.Clamp(pitch, -90f, 90f), 0f, 0f);

            bool crouchPressed = Control.ListenActionStart("motion_crouch");
            // Toggle mode flips the crouch state on each press; hold mode sets it true on press
            // and false on release, and a press and release in the same frame leaves it true.
            if (crouchIsToggle ? crouchPressed : crouchPressed || Control.ListenActionEnd("motion_crouch"))
            {
                StateIsCrouch = crouchIsToggle ? !StateIsCrouch : crouchPressed;
            }
            // In toggle mode this is an exclusive or: false with a press becomes true, stays true
            // on frames without a press, and the next press makes it false; in hold mode it is
            // forced false.
            SprintToggled = sprintIsToggle && SprintToggled != Control.ListenActionStart("motion_sprint");
            bool sprinting = (sprintIsToggle ? SprintToggled : Control.ListenAction("motion_sprint")) && !SprintingPaused && !StateIsCrouch;

            Vector3 direction = transform.right * Control.ListenAxis("movement_x") + transform.forward * Control.ListenAxis("movement_y");
            // Only input longer than 1 is cut to length 1: a full diagonal (1,1) of length 1.41
            // becomes 1, while a half-tilted stick keeps its 0.5.
            if (direction.sqrMagnitude > 1f)
            {
                direction = direction.normalized;
            }
            float speed = DbgSuperSpeed ? DbgSuperSpeedValue : StateIsCrouch ? crouchSpeed : sprinting ? sprintSpeed * SurvivorEquipmentInstance.ClothingGetSprint() : walkSpeed;
            // isGrounded reports the previous Move. While grounded, the speed resets to one frame
            // of gravity so the body stays pressed down; while airborne it keeps growing, reaching
            // -4.9 m/s after half a second at 9.81.
            VerticalSpeed = MovementCharacterController.isGrounded ? -gravity * Time.deltaTime : VerticalSpeed - gravity * Time.deltaTime;
            Vector3 start = transform.position;
            MovementCharacterController.Move((direction * speed + Vector3.up * VerticalSpeed) * Time.deltaTime);
            // Measured after Move, so movement blocked by collisions counts nothing; y is dropped
            // so that falling adds no distance.
            Vector3 moved = transform.position - start;
            moved.y = 0f;

            WalkedDistance += moved.magnitude;
            // Whole metres go to the stats and the rest is kept: 2.7 sends 2 and keeps 0.7.
            if (WalkedDistance >= 1f)
            {
                SessionManager.Instance.StatsAddValue(sessionTrackingOnDistance, (int)WalkedDistance);
                WalkedDistance -= (int)WalkedDistance;
            }

            bool grounded = MovementCharacterController.isGrounded;
            StepProgress += moved.magnitude;
            // Steps sound only on the ground, and resetting to zero drops any excess, so a long
            // airborne stretch yields a single step on landing.
            if (StepProgress >= stepLength && grounded)
            {
                StepProgress = 0f;
                SurvivorAudioInstance.WalkstepPlay(sprinting);
                if (!cameraWalkBob.isBobing)
                {
                    StartCoroutine(cameraWalkBob.DoBobCycle());
                }
            }
            ActualCameraHeightOffset += cameraWalkBob.Offset() - (StateIsCrouch ? crouchCameraDrop : 0f);
            CharacterAnimationModule.OnMotionEvent(SurvivorAnimatorProperty.MovementType.MovementCrouch, StateIsCrouch);

            // FallStartHeight is still the highest y seen while airborne, so on the landing frame
            // fall is the peak minus the landing height; it is tested here before the update below
            // resets it.
            float fall = FallStartHeight - transform.position.y;
            if (grounded && fall > fallDamageHeight && !DbgDisableFallDamage)
            {
                // The factor shrinks as the fall grows: with fallDamageHeight 2, a peak of 10 and
                // a landing at 4 give 1 / (6 − 2) = 0.25.
                SurvivorHealthInstance.TriggerHealthAction(fallingHealthAction, 1f / (fall - fallDamageHeight));
            }
            FallStartHeight = grounded ? float.NegativeInfinity : Mathf.Max(FallStartHeight, transform.position.y);
        }

        private void LateUpdate()
        {
            if (cameraInstance == null)
            {
                return;
            }

            // x turns the camera around the up axis; y is negated so a positive y looks up.
            cameraInstance.transform.localRotation = Quaternion.Euler(-CameraOffset.y, CameraOffset.x, 0f);
            cameraInstance.transform.localPosition = CameraBaseLocalPosition + Vector3.up * ActualCameraHeightOffset;
            CameraOffset = Vector2.zero;
            ActualCameraHeightOffset = 0f;
        }

        #endregion

        #region Public Methods

        public void Pause(bool useCursor = false)
        {
            Paused = true;
            if (useCursor)
            {
                Control.ShowCursor();
            }
            else
            {
                Control.HideCursor();
            }
        }

        public void UnPause()
        {
            Paused = false;
            Control.HideCursor();
        }

        public void ResetCameraPosition()
        {
            // Drops this frame's pending offsets, levels the pitch pivot and puts the camera back
            // at its base pose; the body's yaw is kept.
            CameraOffset = Vector2.zero;
            ActualCameraHeightOffset = 0f;
            cameraContainerInstance.localRotation = Quaternion.identity;
            cameraInstance.transform.localRotation = Quaternion.identity;
            cameraInstance.transform.localPosition = CameraBaseLocalPosition;
        }

        public Transform GetRightHand()
        {
            return rightHand;
        }

        public Transform GetLeftHand()
        {
            return leftHand;
        }

        #endregion

        private T Module<T>(ref T module) where T : Component
        {
            // Unity's == null also catches a destroyed component; GetComponent gives null when
            // none is attached, so every call then searches again.
            if (module == null)
            {
                module = GetComponent<T>();
            }
            return module;
        }

        #region ISaveable

        // The survivor's place and facing, kept in its own container as each module keeps its own
        void ISaveable.OnGameLoaded()
        {
            var saveContainer = SaveManager.Instance.ReadContainer("survivorCore");
            // Without a saved survivorCore container, the survivor keeps its scene placement.
            if (saveContainer == null)
            {
                return;
            }
            transform.position = saveContainer.GetEntry<SaveableVector3>("position").ToVector3();
            transform.rotation = Quaternion.Euler(saveContainer.GetEntry<SaveableVector3>("rotation").ToVector3());
            // Pushes the new transform to the physics scene at once, so the next
            // CharacterController.Move starts from the loaded position.
            Physics.SyncTransforms();
        }

        void ISaveable.OnGameSaving()
        {
            var saveContainer = new SaveContainer("survivorCore");
            saveContainer.SetEntry("position", new SaveableVector3(transform.position));
            saveContainer.SetEntry("rotation", new SaveableVector3(transform.rotation.eulerAngles));
            SaveManager.Instance.UpdateSave(saveContainer);
        }

        #endregion
    }
}
