/*
 * Maps a multi-option audio language setting to its profile and passes that profile's language to
 * the SurvivorAudio component on the same object.
 */
using MelleLio.Engine.Settings.Audio;
using MelleLio.Game.Survivor.Audio;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using MelleLio.Engine.Settings;
using MelleLio.Engine.Localization;

public class AudioLanguageHandler : SettingsHandler
{
    public override void OnNotify(float settingValue)
    {
        base.OnNotify(settingValue);
        // The setting value is used as an option index, and the cast truncates it, so 2.0 selects
        // the third option.
        int settingFloatedToInt = (int)settingValue;
        var toApply = (AudioLanguageProfile)Manager.SettingsList.settings.Find(x => x.settingId == SettingId).valuesMultiOption[settingFloatedToInt].profile;
        GetComponent<SurvivorAudio>().AudioLang = toApply.Language;
    }
}
