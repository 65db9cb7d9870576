/*
 * An asset, made from the Create menu, that holds float target values keyed by string; Odin's
 * SerializedScriptableObject serializes the dictionary, which Unity alone does not.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MelleLio.Engine.Settings.Graphics
{
    [CreateAssetMenu(fileName = "_GraphicsQualityProfile.asset", menuName = "Settings/Graphics/_GraphicsQualityProfile", order = 2)]
    public class _GraphicsQualityProfile : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<string, float> targetSettingsValues = new Dictionary<string, float>();

        public Dictionary<string, float> TargetSettingsValues => targetSettingsValues;
    }
}
