/*
 * Describes one user setting for the inspector: an id, a display name, a kind, a default value,
 * and either a list of options or a float range. The Odin HideIf methods return true when the kind
 * does not match, so each kind shows only its own fields. SettingOption pairs a locale id with a
 * ScriptableObject profile.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace MelleLio.Engine.Settings
{
    [System.Serializable]
    public class Setting
    {
        [TitleAttribute("$settingId")]
        public string settingId;
        public string uiDisplayName = string.Empty;

        public enum SettingType
        {
            Option,
            Float,
            Toggle
        }

        [Space]

        public SettingType settingKind;
        public float defaultValue = 1f;

        [Space]

        [Sirenix.OdinInspector.HideIf("OdinCheckIfMultiOption", true)]
        public List<SettingOption> valuesMultiOption = new List<SettingOption>();

        [Sirenix.OdinInspector.HideIf("OdinCheckIfFloat", true)]
        public float valuesFloatMin = 0f;

        [Sirenix.OdinInspector.HideIf("OdinCheckIfFloat", true)]
        public float valuesFloatMax = 1f;

        private bool OdinCheckIfMultiOption()
        {
            return settingKind != SettingType.Option;
        }

        private bool OdinCheckIfToggle()
        {
            return settingKind != SettingType.Toggle;
        }

        private bool OdinCheckIfFloat()
        {
            return settingKind != SettingType.Float;
        }
    }

    [System.Serializable]
    public class SettingOption
    {
        /// <summary>
        /// FormerlySerializedAs lets data stored under the name displayString load into this field.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("displayString")]
        public string displayStringLocaleId;
        [SerializeField]
        public ScriptableObject profile;
    }
}
