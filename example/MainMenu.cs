using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.UI.Core.Canvas;
using MelleLio.UI.MainMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Option = UIMainMenuNewGameDifficultyOption;

// The main-menu scene: the main buttons, the new-game and load-game pages (Doozy views), the first-time popup and the blurred background.
public static partial class MainMenu
{
    public static void Build()
    {
        GameObject camera = Kit.Obj("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<SuperBlur.SuperBlur>();

        Canvas canvas = Kit.Canvas("Canvas");
        var menu = Kit.Add<UIMainMenu>(canvas.gameObject, "sceneGameplayIslandHandle", GameStart.GameplayScene, "sceneMainMenu", GameStart.MainMenuScene,
            "modalDesktopTitleLocaleId", "ui_modal_quit_title", "modalDesktopContentLocaleId", "ui_modal_quit_content");
        Kit.Add<CanvasSystem>(canvas.gameObject, "Canvases", new[] { new MG_Canvas { Canvas = canvas, HideExceptions = new int[0] } }, "isMenu", true);
        GameObject background = Kit.Obj("Background", canvas.transform);
        background.AddComponent<RectTransform>();
        background.AddComponent<RawImage>();
        background.AddComponent<ApplySuperBlur>();

        UIView main = Kit.View("MainMenu", canvas.transform, true);
        main.gameObject.AddComponent<UICanvas>();
        UIView newGameView = Kit.View("NewGame", canvas.transform);
        UIView loadView = Kit.View("LoadGame", canvas.transform);
        var newGamePopup = newGameView.gameObject.AddComponent<UICanvasPopup>();
        var loadPopup = loadView.gameObject.AddComponent<UICanvasPopup>();

        Transform buttons = Kit.Obj("Buttons", main.transform).transform;
        BootScene.Button("New", buttons, () => Open(main, newGamePopup), "ui_menu_new");
        Button continueButton = BootScene.Button("Continue", buttons, menu.OnContinue, "ui_menu_continue");
        Button loadButton = BootScene.Button("Load", buttons, () => Open(main, loadPopup), "ui_menu_load");
        BootScene.Button("Quit", buttons, menu.OnQuit, "ui_menu_quit");
        BootScene.Button("ReportBug", buttons, menu.OnReportBug, "ui_menu_bug");
        Kit.Set(menu, "continueButton", continueButton.gameObject, "loadButton", loadButton.gameObject);
        Kit.Add<UIMainMenuFirstTimePopup>(Kit.Obj("FirstTimePopup", canvas.transform), "titleLocaleId", "ui_popup_ea_title", "contentLocaleId", "ui_popup_ea_content");

        var newGame = newGameView.gameObject.AddComponent<UIMainMenuNewGame>();
        Transform difficulty = Row("Difficulty", newGameView.transform, "ui_newgame_difficulty", () => newGame.OnDifficultyChanged(-1), () => newGame.OnDifficultyChanged(1));
        TextMeshProUGUI description = Kit.Text("Description", newGameView.transform);
        GameObject custom = Kit.Obj("Custom", newGameView.transform, false);
        Option hungerThirst = null;
        Transform hungerThirstRow = Row("HungerThirst", custom.transform, "ui_custom_stats_loss", () => hungerThirst.OnSettingChanged(-1), () => hungerThirst.OnSettingChanged(1));
        hungerThirst = Kit.Add<Option>(hungerThirstRow.gameObject, "label", Value(hungerThirstRow), "settings", new List<Option.DifficultyOverrideCollection>
        {
            Override("ui_custom_normal", 1f), Override("ui_custom_harsh", 1.5f),
        });
        Transform tutorial = Row("Tutorial", newGameView.transform, "ui_newgame_tutorial", () => newGame.OnTutorialChanged(-1), () => newGame.OnTutorialChanged(1));
        BootScene.Button("Start", newGameView.transform, newGame.OnNewGame, "ui_newgame_start");
        BootScene.Button("Back", newGameView.transform, () => Close(newGamePopup, main), "ui_menu_back");
        Kit.Set(newGame, "difficultyBundle", GameData.Difficulties, "difficultyDefault", 0, "uiLabelDifficulty", Value(difficulty),
            "uiTextboxDifficulty", description, "uiLabelTutorial", Value(tutorial), "customDifficultyPanel", custom);
        newGameView.ShowBehavior.OnStart.Event.AddListener(newGame.OnPanelInitialize);

        var loadGame = loadView.gameObject.AddComponent<UIMainMenuLoadGame>();
        RectTransform list = Kit.Obj("List", loadView.transform).AddComponent<RectTransform>();
        Button load = BootScene.Button("Load", loadView.transform, loadGame.OnLoadGame, "ui_load_load");
        Button delete = BootScene.Button("Delete", loadView.transform, loadGame.OnDeleteGame, "ui_load_delete");
        BootScene.Button("Back", loadView.transform, () => Close(loadPopup, main), "ui_menu_back");
        Kit.Set(loadGame, "containerSaveList", list, "saveTemplate", SaveTemplate(), "savePadding", 4f, "buttonLoad", load, "buttonDelete", delete,
            "modalTitleLocaleId", "ui_modal_delete_title", "modalContentLocaleId", "ui_modal_delete_content");
        loadView.ShowBehavior.OnStart.Event.AddListener(loadGame.OnPanelInitialize);
    }

    private static void Open(UIView from, UICanvasPopup page)
    {
        from.Hide();
        page.Show();
    }

    private static void Close(UICanvasPopup page, UIView to)
    {
        page.Hide();
        to.Show();
    }

    // A setting of the new-game page: its title, the arrows and the value between them.
    private static Transform Row(string name, Transform parent, string titleId, UnityEngine.Events.UnityAction previous, UnityEngine.Events.UnityAction next)
    {
        Transform row = Kit.Obj(name, parent).transform;
        BootScene.Label("Title", row, titleId);
        Kit.Button("Previous", row, previous, "<");
        Kit.Text("Value", row);
        Kit.Button("Next", row, next, ">");
        return row;
    }

    private static TextMeshProUGUI Value(Transform row) => row.Find("Value").GetComponent<TextMeshProUGUI>();

    private static Option.DifficultyOverrideCollection Override(string localeId, float lossMultiplier)
    {
        return new Option.DifficultyOverrideCollection
        {
            localizationValue = localeId,
            overrideValues = new List<Option.DifficultyPropValue>
            {
                new Option.DifficultyPropValue { key = GameData.PropHungerLoss, value = lossMultiplier },
                new Option.DifficultyPropValue { key = GameData.PropThirstLoss, value = lossMultiplier },
            },
        };
    }

    // The load page's list entry (a prefab): a button showing a save's name, day and time.
    private static GameObject SaveTemplate()
    {
        return EngineHost.Prefab("Save", root =>
        {
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 60f);
            root.AddComponent<Image>();
            Button button = root.AddComponent<Button>();
            var item = Kit.Add<UILoadMenuListItem>(root, "uiLabelName", Kit.Text("Name", root.transform), "uiLabelTimestamp", Kit.Text("Time", root.transform));
            button.onClick.AddPersistentListener(item, "OnClick");
        });
    }
}
