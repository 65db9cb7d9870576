/*
 * A configurable health action asset that holds a list of ActionModifier effects and applies them
 * to a SurvivorHealth. When randomBetween is off, every effect runs in list order. When it is on,
 * exactly one effect is picked at random.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Game.Survivor.Health
{
    [System.Serializable, GUIColor(1f, 1f, 1f, 1f)]
    public class Action : ScriptableObject
    {
        #region Variables
        [SerializeField, FormerlySerializedAs("actionId"), ValidateInput("ValidateId", "Health Action with no ID", InfoMessageType.Error), Required, OnValueChanged("CheckName")] private string id;
        public string Id { get { return id; } set { id = value; } }
        [SerializeField, ListDrawerSettings(HideAddButton = true), ValidateInput("ValidateActions", "Health action with no effects.", InfoMessageType.Error)]
        private List<ActionModifier> actionEffects = new List<ActionModifier>();
        public List<ActionModifier> ActionEffects { get { return actionEffects; } }
        /// <summary>
        /// When true, each application picks a single effect at random instead of applying the
        /// whole list.
        /// </summary>
        public bool randomBetween = false;
        #endregion

        #region Apply
        public void ApplyTo(SurvivorHealth survivorHealthInstance)
        {
            // An action with no effects does nothing, so the random branch never calls
            // Random.Range with an empty range.
            if (ActionEffects.Count == 0) return;

            if (!randomBetween)
            {
                ActionEffects.ForEach(x => x.ApplyTo(survivorHealthInstance));
                return;
            }

            // The integer overload of Random.Range excludes its upper bound, so with 3 effects the
            // index is 0, 1 or 2.
            ActionEffects[Random.Range(0, ActionEffects.Count)].ApplyTo(survivorHealthInstance);
        }

        /// <summary>
        /// Same selection rules as the overload above, but it passes divider through to each
        /// effect.
        /// </summary>
        public void ApplyTo(SurvivorHealth survivorHealthInstance, float divider)
        {
            if (ActionEffects.Count == 0) return;

            if (!randomBetween)
            {
                ActionEffects.ForEach(x => x.ApplyTo(survivorHealthInstance, divider));
                return;
            }

            ActionEffects[Random.Range(0, ActionEffects.Count)].ApplyTo(survivorHealthInstance, divider);
        }
        #endregion
    }
}
