/*
 * Turns subtitles on or off in the SurvivorAudio singleton from the chosen SubtitlesProfile.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using MelleLio.Game.Survivor.UI;
using MelleLio.Game.Survivor.Audio;

namespace MelleLio.Engine.Settings.Game
{
    public class SubtitlesHandler : SettingsHandler
    {

        public override void OnNotify(float settingValue)
        {

            base.OnNotify(settingValue);

            int index = (int)settingValue;

            var profile = Manager.SettingsList.settings.Find((x) => x.settingId == SettingId).valuesMultiOption[index].profile as SubtitlesProfile;

            SurvivorAudio.Instance.SubtitleAllowed = profile.UseSubtitles;

            // Turning subtitles off also calls DialogueCancel(false) on the audio singleton, while
            // turning them on does nothing further.
            if (!profile.UseSubtitles)
            {
                SurvivorAudio.Instance.DialogueCancel(false);
            }
        }
    }
}
