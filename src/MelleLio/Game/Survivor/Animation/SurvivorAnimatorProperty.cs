/*
 * Serializable entry describing one Animator parameter for SurvivorAnimator. Its name, type, bound
 * movement event and damping flag come from the inspector. The value properties hold the latest
 * values set at runtime and, as auto-properties, are not serialized.
 */
using UnityEngine;

namespace MelleLio.Game.Survivor.Animation
{
    [System.Serializable]
    public class SurvivorAnimatorProperty
    {
        /// <summary>
        /// Unassigned is the default for a new entry, so such an entry matches an OnMotionEvent
        /// call only when Unassigned is passed.
        /// </summary>
        public enum MovementType
        {
            Unassigned,
            MovementHorizontal,
            MovementVertical,
            MovementCrouch,
            MovementMagnitude,
            RotateLeft,
            RotateRight,
            AirJump,
            AirMid,
            AirLand,
            TriggerActionShort,
            TriggerActionLong,
            TriggerActionRifleShoot,
            TriggerActionBowShoot
        }

        [SerializeField]
        private string id;
        public string Id
        {
            get { return id;  }
            internal set { id = value; }
        }

        [SerializeField]
        private AnimatorControllerParameterType propType;
        public AnimatorControllerParameterType PropType
        {
            get { return propType; }
            internal set { propType = value; }
        }

        [SerializeField]
        private MovementType motionEvent;
        public MovementType MotionEvent { get { return motionEvent; } }
        
        [SerializeField]
        private bool damped;
        public bool Damped { get { return damped; } }

        public float FloatValue { get; set; }
        public int IntValue { get; set; }
        public bool BoolValue { get; set; }
        public float DampedFloatValue { get; set; } 
        /// <summary>
        /// A field rather than a property because SmoothDamp takes it by ref; it carries the
        /// smoothing velocity between frames.
        /// </summary>
        [Sirenix.OdinInspector.ReadOnly]
        public float dampVelocity;
    }
}
