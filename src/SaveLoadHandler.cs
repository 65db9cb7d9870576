/*
 * Announces the loaded save file when enabled, then autosaves on a fixed interval for as long as
 * the object lives.
 */
using System.Collections;
using UnityEngine;

using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.UI.Globals.Modal;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.UI.Globals;
using static Save;

public class SaveLoadHandler : MonoBehaviour
{
    public string savingStringLocaleId = "ui_menu_savegame_notice";
    public int autosaveMinutes = 10;

    SurvivorCore SurvivorCoreInstance { get; set; }

    private void OnEnable()
    {
        SurvivorCoreInstance = GetComponentInParent<SurvivorCore>();
        SaveManager.Instance.SaveFileNotifyLoaded();
    }

    // Saves the game every autosaveMinutes of play (not while the survivor is paused), with the notice the bedroll's save shows
    private IEnumerator Start()
    {
        while (true)
        {
            // With the default of 10 minutes this waits 600 seconds of scaled game time, then
            // waits further until the survivor is no longer paused.
            yield return new WaitForSeconds(autosaveMinutes * 60f);
            yield return new WaitWhile(() => SurvivorCoreInstance.Paused);
            // The notice appears only after SaveFileCreate returns, once per autosave.
            SaveManager.Instance.SaveFileCreate(SaveManager.Instance.SaveDataPath, false, true);
            UIHeadsUpNotification.Instance.ShowHeadsUpNotification(LocalizationManager.GetString(savingStringLocaleId), "");
        }
    }
}
