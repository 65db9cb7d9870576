/*
 * Carries the survivor between two scene points as a scripted move. Initialize takes over the
 * character: it disables the CharacterController, locks the cursor, starts the "passing" handheld
 * override and launches a coroutine. The coroutine first smooth-damps the survivor to whichever
 * point is nearer, while turning the body toward the far point's rotation and levelling the camera
 * container. It then moves to the far point with a periodic camera bob, restores the camera offset
 * and calls InteractOver. Deinitialize undoes the takeover. Both movement phases share
 * dampingVelocity, so speed carries from one phase into the next.
 */
using Sirenix.OdinInspector;
using MelleLio.Game.Survivor;
using MelleLio.Game.Survivor.Animation;
using MelleLio.Game.Survivor.Utils;
using MelleLio.Game.Survivor.Health;
using System.Collections;
using UnityEngine;

namespace MelleLio.Game.Mechanics.Interactables
{
    [HideMonoScript]
    public class Passable : InteractionLogic
    {
        [Title("Climbing Settings")]
        [SerializeField]
        private float passingSpeed = 1.5f;

        /// <summary>
        /// dampTime is the SmoothDamp smoothing time, and dampMaxSpeed caps that movement in units
        /// per second. dampRotationMaxSpeed scales the per-frame turn as a fraction of the
        /// remaining angle.
        /// </summary>
        [Title("Climbing Camera Settings")]
        [SerializeField]
        private float dampTime = 0.4f;
        [SerializeField]
        private float dampMaxSpeed = 3f;
        [SerializeField]
        private float dampRotationMaxSpeed = 2f;
        [SerializeField]
        private CameraBobLerp cameraBob = new CameraBobLerp();
        /// <summary>
        /// BobProgress gained per second. At 2.5, a new bob cycle can start about every 0.4 s,
        /// provided the previous cycle has ended.
        /// </summary>
        [SerializeField]
        private float cameraBobStepSpeed = 2.5f;

        #region Properties
        public float ClimbingSpeed
        {
            get { return passingSpeed; }
        }

        /// <summary>
        /// Returns enterPoint. Deinitialize turns the survivor to face along this point whichever
        /// end was reached.
        /// </summary>
        public Transform BottomPoint
        {
            get { return enterPoint; }
        }

        public Transform ExitPoint
        {
            get { return exitPoint; }
        }

        public SurvivorAnimator CurrentSurvivorAnimation { get; protected set; }

        public SurvivorHealth CurrentSurvivorHealth { get; protected set; }

        public float Progress { get; protected set; }

        public CameraBobLerp CameraBob { get { return cameraBob; } }

        public float BobProgress { get; set; }

        public float CameraBobStepSpeed { get { return cameraBobStepSpeed; } }

        public Vector3 DampingVelocity { get { return dampingVelocity; } protected set { dampingVelocity = value; } }

        public float DampRotationMaxSpeed { get => dampRotationMaxSpeed; set => dampRotationMaxSpeed = value; }

        public float DampTime { get => dampTime; set => dampTime = value; }

        public float DampMaxSpeed { get => dampMaxSpeed; set => dampMaxSpeed = value; }
        #endregion

        #region Editor
        [SerializeField]
        [Required]
        private Transform enterPoint;
        [SerializeField]
        [Required]
        private Transform exitPoint;
        /// <summary>
        /// Passed by ref to every SmoothDamp call and kept between frames and phases.
        /// </summary>
        private Vector3 dampingVelocity;
        #endregion
        void OnDrawGizmos()
        {
            Gizmos.color = new Color(1f, 0f, 1f, 0.7f);
            Gizmos.DrawLine(BottomPoint.position, ExitPoint.position);
            Gizmos.DrawSphere(BottomPoint.position, 0.2f);
            Gizmos.DrawSphere(ExitPoint.position, 0.2f);
        }

        public override void Initialize(SurvivorCore survivor, InteractionLogic parentLogic = null)
        {
            base.Initialize(survivor, null);
            CurrentSurvivorAnimation = survivor.GetComponent<SurvivorAnimator>();
            CurrentSurvivorHealth = survivor.GetComponent<SurvivorHealth>();

            // With the controller off, the coroutine can write transform.position directly without
            // the controller's collision movement getting in the way.
            SurvivorCoreInstance.GetComponent<CharacterController>().enabled = false;
            SurvivorCoreInstance.CameraInstance.transform.localRotation = Quaternion.identity;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            SurvivorEquipmentInstance.HandheldOverrideStart("passing");

            StartCoroutine(PassingCoroutineTask());
        }

        public override void Deinitialize()
        {
            SurvivorCoreInstance.enabled = false;
            SurvivorCoreInstance.GetComponent<CharacterController>().enabled = true;

            SurvivorCoreInstance.CameraInstance.transform.localRotation = Quaternion.identity;
            SurvivorCoreInstance.CameraContainerInstance.transform.localRotation = Quaternion.identity;

            // The final facing always comes from BottomPoint, not from the point where the pass
            // ended.
            SurvivorCoreInstance.transform.rotation = BottomPoint.transform.rotation;

            SurvivorCoreInstance.enabled = true;
            // Sets the animator integer to -1 and drops the reference; the next Initialize fetches
            // it again.
            CurrentSurvivorAnimation.SetIntegerProperty("Climbable_Class", -1);
            CurrentSurvivorAnimation = null;

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            // Pairs with HandheldOverrideStart in Initialize.
            SurvivorEquipmentInstance.HandheldOverrideReset();

            base.Deinitialize();
        }

        private IEnumerator PassingCoroutineTask()
        {
            // Remembered so the bob offsets can be applied around it and removed at the end.
            Vector3 originalCameraPos = SurvivorCoreInstance.CameraContainerInstance.localPosition;

            float distanceToEnterPoint = Vector3.Distance(SurvivorCoreInstance.transform.position, enterPoint.position);
            float distanceToExitPoint = Vector3.Distance(SurvivorCoreInstance.transform.position, ExitPoint.position);

            // The two ternaries use <= and >, so the start and end points always differ and a tie
            // starts at enterPoint. Example: 2 m from enter and 5 m from exit gives start = enter
            // and end = exit.
            Transform startingPoint = (distanceToEnterPoint <= distanceToExitPoint) ? enterPoint : ExitPoint;
            Transform endingPoint = (distanceToEnterPoint > distanceToExitPoint) ? enterPoint : ExitPoint;

            // Phase one ends once the survivor is within 0.15 units of the start point.
            while (Vector3.Distance(SurvivorCoreInstance.transform.position, startingPoint.position) > 0.15f)
            {
                yield return new WaitForEndOfFrame();

                // Lerp Position
                SurvivorCoreInstance.transform.position =
                    Vector3.SmoothDamp(
                        SurvivorCoreInstance.transform.position,
                        startingPoint.position,
                        ref dampingVelocity,
                        DampTime,
                        DampMaxSpeed,
                        Time.deltaTime);

                // Both turn rates are proportional to the remaining angle, so the turn eases out.
                // Example: with a speed of 2, dt 0.02 and 90° left, the survivor turns 3.6° this
                // frame, about 4% of the remaining arc.
                float rotationArc = Quaternion.Angle(SurvivorCoreInstance.transform.rotation, endingPoint.rotation);
                float camArc = Quaternion.Angle(SurvivorCoreInstance.CameraContainerInstance.transform.localRotation, Quaternion.identity);
                // Lerp Rotation
                SurvivorCoreInstance.transform.rotation =
                    Quaternion.RotateTowards(
                        SurvivorCoreInstance.transform.rotation,
                        endingPoint.rotation,
                        DampRotationMaxSpeed * Time.deltaTime * rotationArc);
                SurvivorCoreInstance.CameraContainerInstance.transform.localRotation =
                    Quaternion.RotateTowards(
                        SurvivorCoreInstance.CameraContainerInstance.transform.localRotation,
                        Quaternion.identity,
                        DampRotationMaxSpeed * Time.deltaTime * camArc);
            }

            // SmoothDamp only approaches its target asymptotically, so phase two stops within 0.01
            // units of the target rather than waiting for exact equality.
            while (Vector3.Distance(SurvivorCoreInstance.transform.position, endingPoint.position) > 0.01f)
            {

                yield return new WaitForEndOfFrame();

                this.BobProgress += CameraBobStepSpeed * Time.deltaTime;
                // Progress keeps building while a cycle runs, so the next cycle starts as soon as
                // the current one finishes.
                if (this.BobProgress > 1f && !this.CameraBob.isBobing)
                {
                    this.BobProgress = 0f;
                    StartCoroutine(CameraBob.DoBobCycle());
                }
                // Adds the bob offset vertically to the original position, not to the previous
                // frame's position, so offsets never accumulate.
                SurvivorCoreInstance.CameraContainerInstance.localPosition = originalCameraPos + Vector3.up * CameraBob.Offset();

                // Lerp Position
                SurvivorCoreInstance.transform.position =
                    Vector3.SmoothDamp(
                        SurvivorCoreInstance.transform.position,
                        endingPoint.position,
                        ref dampingVelocity,
                        DampTime,
                        DampMaxSpeed,
                        Time.deltaTime);
            }
            // Removes any bob offset left over when the survivor arrives.
            SurvivorCoreInstance.CameraContainerInstance.localPosition = originalCameraPos;

            InteractionEntity.InteractOver();
        }
    }
}
