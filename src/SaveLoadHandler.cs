using UnityEngine;

using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.UI.Globals.Modal;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Mapping;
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
}
