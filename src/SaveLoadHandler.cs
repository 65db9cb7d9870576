using UnityEngine;

using MelleLio.Engine.Saves;
using MelleLio.Game.Survivor;
using MelleLio.UI.Globals.Modal;
using MelleLio.Engine.Localization;
using MelleLio.Game.Survivor.Mapping;
using MelleLio.Game.Survivor.Notification;
using MelleLio.UI.Inventory;
using MelleLio.UI.Rendering.Post;
using MelleLio.UI.Rendering.PostProcessing;
using MelleLio.UI.MapUI;
using MelleLio.UI.Screens;
using MelleLio.Game.Survivor.Player;
using MelleLio.UI.Notes;
using MelleLio.UI.Collecting;
using static Save;
using MelleLio.UI.Gun;
using MelleLio.UI.Saves;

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
