/*
 * Pushes the chosen TessellationQualityProfile value into a global shader float whose property
 * name is set in the inspector.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MelleLio.Engine.Settings.Graphics
{
    public class TessellationHandler : SettingsHandler
    {
        [Title("Shader Settings")]
        [SerializeField]
        private string globalTessellationFactorId;

        public string GlobalTessellationFactorId => globalTessellationFactorId;

        public override void OnNotify(float settingValue)
        {
            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as TessellationQualityProfile;

            // When no property name is configured, the method returns after the profile lookup and
            // no shader value changes.
            if (GlobalTessellationFactorId == string.Empty) return;

            Shader.SetGlobalFloat(GlobalTessellationFactorId, profile.Value);
        }
    }
}
