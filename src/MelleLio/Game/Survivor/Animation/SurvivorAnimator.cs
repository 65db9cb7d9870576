/*
 * Forwards gameplay state to the Animator through a list of configured parameter entries. Each
 * entry names an animator parameter, its type, an optional movement event and whether it is
 * smoothed. Movement code calls OnMotionEvent with an event type; it finds the first entry bound
 * to that event and passes the value to the setter that matches the overload. The setters record
 * the value on the entry and write to the Animator only when the entry's type matches. Damped
 * float entries are not written directly; instead, Update eases each one toward its last requested
 * value every frame.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Game.Survivor.Animation
{
    [RequireComponent(typeof(SurvivorCore))]
    [OnInspectorGUI("DrawTitle", false)]
    public class SurvivorAnimator : MonoBehaviour
    {
        [SerializeField]
        [Title("Animation Settings")]
        private Animator animatorInstances;
        public Animator AnimatorInstances { get { return animatorInstances; } }

        [SerializeField, InlineButton("GetAnimationProperties", "Get Properties")]
        private List<SurvivorAnimatorProperty> animatorProperties = new List<SurvivorAnimatorProperty>();
        public List<SurvivorAnimatorProperty> AnimatorProperties { get { return animatorProperties; } }
        
        [Title("Damping")]
        [SerializeField ]
        private float dampSpeed;
        public float DampSpeed { get { return dampSpeed; } }

        [SerializeField, OnInspectorGUI("DrawFooter", true, AppendMethodName = "DrawFooter")]
        private float dampSmooth;
        public float DampSmooth { get { return dampSmooth; } }

        public void OnMotionEvent(SurvivorAnimatorProperty.MovementType motionType, float value)
        {
            // Only the first entry with this event is used; events with no entry are ignored.
            var property = AnimatorProperties.Find(x => x.MotionEvent == motionType);
            if (property == null)
            {
                return;
            }
            SetFloatProperty(property.Id, value);
        }

        public void OnMotionEvent(SurvivorAnimatorProperty.MovementType motionType, int value)
        {
            var property = AnimatorProperties.Find(x => x.MotionEvent == motionType);
            if (property == null)
            {
                return;
            }
            SetIntegerProperty(property.Id, value);
        }

        public void OnMotionEvent(SurvivorAnimatorProperty.MovementType motionType, bool value)
        {
            var property = AnimatorProperties.Find(x => x.MotionEvent == motionType);
            if (property == null)
            {
                return;
            }
            SetBoolProperty(property.Id, value);
        }

        public void OnMotionEvent(SurvivorAnimatorProperty.MovementType motionType)
        {
            var property = AnimatorProperties.Find(x => x.MotionEvent == motionType);
            if (property == null)
            {
                return;
            }
            SetTriggerProperty(property.Id);
        }

        public void SetIntegerProperty(string id, int value)
        {
            // id has to match an entry's Id, since the entry found is used directly. The value is
            // stored on the entry even when the types differ, but it is sent to the Animator only
            // for an Int parameter.
            var propertyFound = AnimatorProperties.Find(x => x.Id == id);
            propertyFound.IntValue = value;

            if (propertyFound.PropType != AnimatorControllerParameterType.Int)
            {
                return;
            }

            AnimatorInstances.SetInteger(id, value);
        }

        /// <summary>
        /// For damped entries only the target is stored, and Update moves toward it. instant = true
        /// writes the value at once and also sets DampedFloatValue, so smoothing continues from
        /// there instead of jumping back.
        /// </summary>
        public void SetFloatProperty(string id, float value, bool instant = false)
        {
            var propertyFound = AnimatorProperties.Find(x => x.Id == id);
            propertyFound.FloatValue = value;

            if ((propertyFound.Damped && instant == false) || propertyFound.PropType != AnimatorControllerParameterType.Float)
            {
                return;
            }

            propertyFound.DampedFloatValue = value;

            AnimatorInstances.SetFloat(id, value);
        }

        public void SetBoolProperty(string id, bool value)
        {
            var propertyFound = AnimatorProperties.Find(x => x.Id == id);
            propertyFound.BoolValue = value;

            if (propertyFound.PropType != AnimatorControllerParameterType.Bool)
            {
                return;
            }

            AnimatorInstances.SetBool(id, value);
        }

        public void SetTriggerProperty(string id)
        {
            var propertyFound = AnimatorProperties.Find(x => x.Id == id);

            // Triggers carry no stored value, so only the type check applies.
            if (propertyFound.PropType != AnimatorControllerParameterType.Trigger)
            {
                return;
            }

            AnimatorInstances.SetTrigger(id);
        }

        public void ResetTriggerProperty(string id)
        {
            var propertyFound = AnimatorProperties.Find(x => x.Id == id);

            if (propertyFound.PropType != AnimatorControllerParameterType.Trigger)
            {
                return;
            }

            AnimatorInstances.ResetTrigger(id);
        }

        public void PlayAnimation(string id)
        {
            AnimatorInstances.Play(id);
        }

        public void PlayAnimation(string id, int layer)
        {
            AnimatorInstances.Play(id, layer);
        }

        /// <summary>
        /// Looks up by clip name rather than state name, scanning every clip of the controller and
        /// returning 0 when none matches.
        /// </summary>
        public float GetAnimationLength(string id)
        {
            var clips = AnimatorInstances.runtimeAnimatorController.animationClips;

            foreach (var clip in clips)
            {
                if (clip.name == id)
                {
                    return clip.length;
                }
            }

            return 0f;
        }

        /// <summary>
        /// Runs every frame so damped parameters keep easing after the last SetFloatProperty call.
        /// </summary>
        private void Update()
        {
            UpdateCharacterAnimator();
        }

        private void UpdateCharacterAnimator()
        {
            foreach (var property in AnimatorProperties)
            {
                if (property.Damped == false || property.PropType != AnimatorControllerParameterType.Float)
                {
                    continue;
                }

                // SmoothDamp gets DampSmooth as the smooth time and DampSpeed as the maximum
                // speed, and keeps its velocity in the entry's dampVelocity between frames.
                property.DampedFloatValue = Mathf.SmoothDamp(property.DampedFloatValue, property.FloatValue, ref property.dampVelocity, DampSmooth, DampSpeed, Time.deltaTime);
                AnimatorInstances.SetFloat(property.Id, property.DampedFloatValue);
            }
        }
    }
}
