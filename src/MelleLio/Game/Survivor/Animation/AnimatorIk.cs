/*
 * Drives the humanoid IK of the Animator on this object from scene target objects and from
 * per-frame hand overrides. On every IK pass, OnAnimatorIK first zeroes the look-at weight and the
 * position and rotation weights of all four limbs. The head, hand and foot handlers then set
 * weights only for targets that are enabled and assigned, so an unassigned target leaves its limb
 * purely animated. Other code can call OverrideLeftHand or OverrideRightHand; the values are held
 * until the next IK pass applies them after the hand targets, replacing those settings. They are
 * then cleared, so an override has to be requested again every frame to persist.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Animation
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorIk : MonoBehaviour
    {
        /// <summary>
        /// Hand bones used as the start of an override blend; handRight's rotation is read on every
        /// pass, so it has to be assigned even when hand IK is off.
        /// </summary>
        [Title("Animator IK Controller")]
        public Transform handRight;
        public Transform handLeft; 

        [Space]
        [SerializeField]
        private bool useHeadIk = true;
        public bool UseHeadIk { get { return useHeadIk; } }

        [SerializeField, ShowIf("useHeadIk"), Indent]
        private AnimatorIkTarget headTarget;
        public AnimatorIkTarget HeadTarget { get { return headTarget;  } }

        [SerializeField]
        private bool useHandsIk = true;
        public bool UseHandsIk { get { return useHandsIk; } }

        [SerializeField, ShowIf("useHandsIk"), Indent]
        private AnimatorIkTarget rightHandTarget;
        public AnimatorIkTarget RightHandTarget { get { return rightHandTarget; } }

        [SerializeField, ShowIf("useHandsIk"), Indent]
        private AnimatorIkTarget leftHandTarget;
        public AnimatorIkTarget LeftHandTarget { get { return leftHandTarget; } }

        [SerializeField]
        private bool useFootIk = true;
        public bool UseFootIk { get { return useFootIk; } }

        [SerializeField, ShowIf("useFootIk"), Indent]
        private AnimatorIkTarget rightFootTarget;
        public AnimatorIkTarget RightFootTarget { get { return rightFootTarget; } }

        [SerializeField, ShowIf("useFootIk"), Indent]
        private AnimatorIkTarget leftFootTarget;
        public AnimatorIkTarget LeftFootTarget { get { return leftFootTarget; } }

        public Animator AnimatorInstance { get; private set; }

        /// <summary>
        /// Pending override for each hand. Any weight above 0.001 marks an override as waiting;
        /// HandleHandsIK sets all three weights to -1 after applying it, which marks the slot free
        /// again.
        /// </summary>
        private Vector3 LeftOverride { get; set; }
        private Vector3 LeftElbowOverride { get; set; }
        private Quaternion LeftOverrideRotation { get; set; }
        private float LeftOverrideWeight { get; set; }
        private float LeftOverrideRotationWeight { get; set; }
        private float LeftOverrideElbowWeight { get; set; }
        private Vector3 RightOverride { get; set; }
        private Vector3 RightElbowOverride { get; set; }
        private Quaternion RightOverrideRotation { get; set; }
        private float RightOverrideWeight { get; set; }
        private float RightOverrideRotationWeight { get; set; }
        private float RightOverrideElbowWeight { get; set; }

        public void OnEnable()
        {
            if (AnimatorInstance == null)
            {
                AnimatorInstance = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Called by Unity for each Animator layer that has the IK pass enabled. layerIndex is not
        /// used, so a second IK layer runs the same code but finds the overrides already consumed.
        /// </summary>
        public void OnAnimatorIK(int layerIndex)
        {
            if (AnimatorInstance == null)
            {
                Debug.LogError("Trying to update IK with invalid animator instance");
                return;
            }

            // Reset IK Weights
            AnimatorInstance.SetLookAtWeight(0f);

            AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);
            AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);

            AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
            AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);

            AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
            AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.RightFoot, 0f);

            AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
            AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 0f);

            // The elbow hint weights are not zeroed in the reset above; only the hand overrides
            // set them.
            HandleHeadIK();
            HandleHandsIK();
            HandleFootIK();
        }

        private void HandleHeadIK()
        {
            // Look-at uses only the target's position, with its weight taken from the target's
            // IkWeight.
            if (UseHeadIk && HeadTarget != null)
            {
                AnimatorInstance.SetLookAtWeight(HeadTarget.IkWeight);
                AnimatorInstance.SetLookAtPosition(HeadTarget.transform.position);
            }
        }

        private void HandleHandsIK()
        {
            AnimatorInstance.SetIKRotation(AvatarIKGoal.RightHand, handRight.rotation);

            if (UseHandsIk && RightHandTarget != null)
            {
                // One IkWeight drives both position and rotation, so a target cannot move the hand
                // without also turning it.
                AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.RightHand, RightHandTarget.IkWeight);
                AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.RightHand, RightHandTarget.IkWeight);

                AnimatorInstance.SetIKPosition(AvatarIKGoal.RightHand, RightHandTarget.transform.position);
                AnimatorInstance.SetIKRotation(AvatarIKGoal.RightHand, RightHandTarget.transform.rotation);
            }

            if (UseHandsIk && LeftHandTarget != null)
            {
                AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.LeftHand, LeftHandTarget.IkWeight);
                AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.LeftHand, LeftHandTarget.IkWeight);

                AnimatorInstance.SetIKPosition(AvatarIKGoal.LeftHand, LeftHandTarget.transform.position);
                AnimatorInstance.SetIKRotation(AvatarIKGoal.LeftHand, LeftHandTarget.transform.rotation);
            }

            if (UseHandsIk)
            {
                // The override is applied if any of its three weights is set, and each part uses
                // its own weight, so a caller can pass 0 for the parts it leaves to the animation.
                if (LeftOverrideWeight > 0.001f || LeftOverrideRotationWeight > 0.001f || LeftOverrideElbowWeight > 0.001f)
                {
                    // The goal is first pulled from the hand bone toward the override point by the
                    // weight and then applied with that same weight, so the blend compounds: with
                    // weight 0.5 the goal sits halfway and is applied at half strength.
                    var handTransform = Vector3.Lerp(handLeft.position, LeftOverride, LeftOverrideWeight);

                    AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.LeftHand, LeftOverrideWeight);
                    AnimatorInstance.SetIKPosition(AvatarIKGoal.LeftHand, handTransform);

                    AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.LeftHand, LeftOverrideRotationWeight);
                    AnimatorInstance.SetIKRotation(AvatarIKGoal.LeftHand, LeftOverrideRotation);

                    AnimatorInstance.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, LeftOverrideElbowWeight);
                    AnimatorInstance.SetIKHintPosition(AvatarIKHint.LeftElbow, LeftElbowOverride);

                    // Clearing to -1 frees the slot for the next OverrideLeftHand call and keeps
                    // this override from being applied again on the next pass.
                    LeftOverrideWeight = -1f;
                    LeftOverrideElbowWeight = -1f;
                    LeftOverrideRotationWeight = -1f;
                }
            }

            if (UseHandsIk)
            {
                if (RightOverrideWeight > 0.001f || RightOverrideRotationWeight > 0.001f || RightOverrideElbowWeight > 0.001f)
                {
                    var handTransform = Vector3.Lerp(handRight.position, RightOverride, RightOverrideWeight);

                    AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.RightHand, RightOverrideWeight);
                    AnimatorInstance.SetIKPosition(AvatarIKGoal.RightHand, handTransform);

                    AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.RightHand, RightOverrideRotationWeight);
                    AnimatorInstance.SetIKRotation(AvatarIKGoal.RightHand, RightOverrideRotation);

                    AnimatorInstance.SetIKHintPositionWeight(AvatarIKHint.RightElbow, RightOverrideElbowWeight);
                    AnimatorInstance.SetIKHintPosition(AvatarIKHint.RightElbow, RightElbowOverride);
                    AnimatorInstance.SetIKHintPositionWeight(AvatarIKHint.RightElbow, RightOverrideElbowWeight);
                    AnimatorInstance.SetIKHintPosition(AvatarIKHint.RightElbow, RightElbowOverride);

                    // Same one-shot clearing as for the left hand.
                    RightOverrideWeight = -1f;
                    RightOverrideElbowWeight = -1f;
                    RightOverrideRotationWeight = -1f;
                }
            }
        }

        private void HandleFootIK()
        {
            // Feet follow their targets the same way the hands do, with one weight for both
            // position and rotation.
            if (UseFootIk && RightFootTarget != null)
            {
                AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.RightFoot, RightFootTarget.IkWeight);
                AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.RightFoot, RightFootTarget.IkWeight);

                AnimatorInstance.SetIKPosition(AvatarIKGoal.RightFoot, RightFootTarget.transform.position);
                AnimatorInstance.SetIKRotation(AvatarIKGoal.RightFoot, RightFootTarget.transform.rotation);
            }

            if (UseFootIk && LeftFootTarget != null)
            {
                AnimatorInstance.SetIKPositionWeight(AvatarIKGoal.LeftFoot, LeftFootTarget.IkWeight);
                AnimatorInstance.SetIKRotationWeight(AvatarIKGoal.LeftFoot, LeftFootTarget.IkWeight);

                AnimatorInstance.SetIKPosition(AvatarIKGoal.LeftFoot, LeftFootTarget.transform.position);
                AnimatorInstance.SetIKRotation(AvatarIKGoal.LeftFoot, LeftFootTarget.transform.rotation);
            }
        }

        /// <summary>
        /// Stores a left hand override for the next IK pass. If one is already waiting, the call is
        /// ignored, so the first request before a pass wins over later ones. weight blends the
        /// position, rotationWeight the rotation and elbowWeight the elbow hint. A call whose three
        /// weights are all at or below 0.001 is never applied.
        /// </summary>
        public void OverrideLeftHand(       Vector3 overrideTransform, 
                                            Vector3 overrideElbow,
                                            Quaternion overrideRotation,
                                            float weight,
                                            float elbowWeight,
                                            float rotationWeight)
        {
            if (LeftOverrideWeight > 0.001f || LeftOverrideRotationWeight > 0.001f || LeftOverrideElbowWeight > 0.001f)
            {
                return;
            }
            LeftOverride = overrideTransform;
            LeftElbowOverride = overrideElbow;
            LeftOverrideRotation = overrideRotation;
            LeftOverrideWeight = weight;
            LeftOverrideRotationWeight = rotationWeight;
            LeftOverrideElbowWeight = elbowWeight;
        }

        /// <summary>
        /// Right hand counterpart of OverrideLeftHand, with the same first-request-wins rule.
        /// </summary>
        public void OverrideRightHand(Vector3 overrideTransform,
                                            Vector3 overrideElbow,
                                            Quaternion overrideRotation,
                                            float weight,
                                            float elbowWeight,
                                            float rotationWeight)
        {
            if (RightOverrideWeight > 0.001f || RightOverrideRotationWeight > 0.001f || RightOverrideElbowWeight > 0.001f)
            {
                return;
            }
            RightOverride = overrideTransform;
            RightElbowOverride = overrideElbow;
            RightOverrideRotation = overrideRotation;
            RightOverrideWeight = weight;
            RightOverrideRotationWeight = rotationWeight;
            RightOverrideElbowWeight = elbowWeight;
        }
    }
}
