/*
 * Serializable description of one weather condition: a chance range edited as a 0–1 min-max
 * slider, an optional duration override, an inline-edited profile asset and a difficulty property
 * string. Callers read all of it through getters; only the chance field is also writable from
 * inside the assembly.
 */
using System;
using System.Diagnostics.Contracts;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Environment
{
    [Serializable]
    public class EnviWeatherConditionDescriptor
    {
        [SerializeField, OnInspectorGUI("DrawTitle", append: false), MinMaxSlider(0f, 1f, showFields: true)]
        internal Vector2 chance;
        [SerializeField]
        private bool overrideDuration;
        /// <summary>
        /// The inspector shows this field only while overrideDuration is ticked.
        /// </summary>
        [SerializeField, ShowIf(nameof(overrideDuration))]
        private int duration;
        [SerializeField, InlineEditor(InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes.Boxed)]
        private EnvironmentWeatherConditionProfile profile;
        [SerializeField]
        private string difficultyPropConditionChance;

        public Vector2 Chance => chance;
        public bool OverrideDuration => overrideDuration;
        public int Duration => duration;
        public EnvironmentWeatherConditionProfile Profile => profile;
        public string DifficultyPropConditionChance => difficultyPropConditionChance;
    }
}
