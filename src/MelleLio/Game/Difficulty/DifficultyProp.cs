/*
 * Holds one difficulty setting, found by its id, as either an on/off toggle or a numeric
 * multiplier, and turns it into a single float through GetValue.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;

namespace MelleLio.Game.Difficulty
{
    [System.Serializable]
    public class DifficultyProp
    {
        public enum DifficultyPropType
        {
            toggle,
            multiplier
        }

        /// <summary>
        /// While setup is true, the id is locked and the type picker is hidden. Only the value
        /// field that matches the chosen type is shown.
        /// </summary>
        [SerializeField, HideInInspector] private bool setup;
        [SerializeField, DisableIf("setup")] private string id;
        [SerializeField, HideIf("setup", true)] private DifficultyPropType propType;
        /// <summary>
        /// The Range attribute limits this value to -1 through 5 in the inspector only. Values set
        /// in code are not clamped.
        /// </summary>
        [SerializeField, ShowIfGroup("setup", true)] [HideIf("propType", DifficultyPropType.toggle, true)] [Range(-1, 5)] private float valueAsMultiplier = 1;
        [SerializeField, ShowIfGroup("setup", true)] [HideIf("propType", DifficultyPropType.multiplier, true)] private bool valueAsToggle = true;

        public bool Setup { get { return setup; } internal set { setup = value; } }
        public string Id { get { return id; } internal set { id = value; } }
        public DifficultyPropType PropType { get { return propType; } internal set { propType = value; } }
        public float ValueAsMultiplier { get { return valueAsMultiplier; } internal set { valueAsMultiplier = value; } }
        public bool ValueAsToggle { get { return valueAsToggle; } internal set { valueAsToggle = value; } }

        /// <summary>
        /// A multiplier returns its stored value. A toggle returns 1 when on and 0 when off, so an
        /// off toggle used as a factor zeroes the result.
        /// </summary>
        public float GetValue()
        {
            if (PropType == DifficultyPropType.multiplier)
            {
                return ValueAsMultiplier;
            }
            else if( ValueAsToggle == true )
            {
                return 1;
            }
            return 0;
        }

    }
}
