/*
 * Builds the main-menu scene in code and wires the components to each other by serialized field
 * name through Kit.Add and Kit.Set. Navigation between the Doozy views is done by lambdas that
 * hide one view or popup and show another. Components that handle panel refreshes are hooked to a
 * view's ShowBehavior.OnStart event, so they run each time that view starts showing. Several
 * lambdas capture a local that is still null when its button is made and is assigned once the
 * component exists; the button is only clicked later, so it reads the assigned value.
 */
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
    /// <summary>
    /// The menu component's continueButton and loadButton fields can only be set after those
    /// buttons exist, so they are passed in a separate Kit.Set once the button row is built.
    /// </summary>
    public static void Build()
    {
        GameObject camera = Kit.Obj("Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<SuperBlur.SuperBlur>();

        Canvas canvas = Kit.Canvas("Canvas");
        // Each string must name a field or settable property of UIMainMenu or one of its base
        // classes; otherwise Kit throws MissingMemberException and the build stops.
        var menu = Kit.Add<UIMainMenu>(canvas.gameObject, "sceneGameplayIslandHandle", GameStart.GameplayScene, "sceneMainMenu", GameStart.MainMenuScene,
            "modalDesktopTitleLocaleId", "ui_modal_quit_title", "modalDesktopContentLocaleId", "ui_modal_quit_content");
        // A single MG_Canvas entry covers the scene's only canvas, and its HideExceptions array is
        // empty.
        Kit.Add<CanvasSystem>(canvas.gameObject, "Canvases", new[] { new MG_Canvas { Canvas = canvas, HideExceptions = new int[0] } }, "isMenu", true);
        GameObject background = Kit.Obj("Background", canvas.transform);
        background.AddComponent<RectTransform>();
        background.AddComponent<RawImage>();
        background.AddComponent<ApplySuperBlur>();

        // Only the main view is built visible; the new-game, load-game and settings views use
        // View's default and start hidden.
        UIView main = Kit.View("MainMenu", canvas.transform, true);
        main.gameObject.AddComponent<UICanvas>();
        UIView newGameView = Kit.View("NewGame", canvas.transform);
        UIView loadView = Kit.View("LoadGame", canvas.transform);
        // The new-game and load pages are opened and closed through their UICanvasPopup, while the
        // main and settings views are shown and hidden as UIView directly.
        var newGamePopup = newGameView.gameObject.AddComponent<UICanvasPopup>();
        var loadPopup = loadView.gameObject.AddComponent<UICanvasPopup>();

        Transform buttons = Kit.Obj("Buttons", main.transform).transform;
        BootScene.Button("New", buttons, () => Open(main, newGamePopup), "ui_menu_new");
        // Kept in locals because the menu component receives their game objects below.
        Button continueButton = BootScene.Button("Continue", buttons, menu.OnContinue, "ui_menu_continue");
        Button loadButton = BootScene.Button("Load", buttons, () => Open(main, loadPopup), "ui_menu_load");
        // The settings view is created before its button so the button's lambda can capture it;
        // BuildSettings later fills it and gets main as the menu to return to.
        UIView settingsView = Kit.View("Settings", canvas.transform);
        BootScene.Button("Settings", buttons, () => { main.Hide(); settingsView.Show(); }, "ui_menu_settings");
        BootScene.Button("Quit", buttons, menu.OnQuit, "ui_menu_quit");
        BootScene.Button("ReportBug", buttons, menu.OnReportBug, "ui_menu_bug");
        Kit.Set(menu, "continueButton", continueButton.gameObject, "loadButton", loadButton.gameObject);
        Kit.Add<UIMainMenuFirstTimePopup>(Kit.Obj("FirstTimePopup", canvas.transform), "titleLocaleId", "ui_popup_ea_title", "contentLocaleId", "ui_popup_ea_content");

        var newGame = newGameView.gameObject.AddComponent<UIMainMenuNewGame>();
        Transform difficulty = Row("Difficulty", newGameView.transform, "ui_newgame_difficulty", () => newGame.OnDifficultyChanged(-1), () => newGame.OnDifficultyChanged(1));
        TextMeshProUGUI description = Kit.Text("Description", newGameView.transform);
        GameObject custom = Kit.Obj("Custom", newGameView.transform, false);
        // Null when the row's arrows capture it. The arrows read the variable at click time, after
        // the Add below has assigned it.
        Option hungerThirst = null;
        Transform hungerThirstRow = Row("HungerThirst", custom.transform, "ui_custom_stats_loss", () => hungerThirst.OnSettingChanged(-1), () => hungerThirst.OnSettingChanged(1));
        // Two choices in this order: normal (1×) and harsh (1.5×). Each one scales both hunger and
        // thirst loss by the same factor.
        hungerThirst = Kit.Add<Option>(hungerThirstRow.gameObject, "label", Value(hungerThirstRow), "settings", new List<Option.DifficultyOverrideCollection>
        {
            Override("ui_custom_normal", 1f), Override("ui_custom_harsh", 1.5f),
        });
        Transform tutorial = Row("Tutorial", newGameView.transform, "ui_newgame_tutorial", () => newGame.OnTutorialChanged(-1), () => newGame.OnTutorialChanged(1));
        BootScene.Button("Start", newGameView.transform, newGame.OnNewGame, "ui_newgame_start");
        BootScene.Button("Back", newGameView.transform, () => Close(newGamePopup, main), "ui_menu_back");
        // difficultyDefault 0 selects the first entry of the difficulty data. The value labels are
        // found by name inside each row through Value.
        Kit.Set(newGame, "difficultyBundle", GameData.Difficulties, "difficultyDefault", 0, "uiLabelDifficulty", Value(difficulty),
            "uiTextboxDifficulty", description, "uiLabelTutorial", Value(tutorial), "customDifficultyPanel", custom);
        // The page re-initialises on every show rather than once at build time.
        newGameView.ShowBehavior.OnStart.Event.AddListener(newGame.OnPanelInitialize);

        var loadGame = loadView.gameObject.AddComponent<UIMainMenuLoadGame>();
        RectTransform list = Kit.Obj("List", loadView.transform).AddComponent<RectTransform>();
        Button load = BootScene.Button("Load", loadView.transform, loadGame.OnLoadGame, "ui_load_load");
        Button delete = BootScene.Button("Delete", loadView.transform, loadGame.OnDeleteGame, "ui_load_delete");
        BootScene.Button("Back", loadView.transform, () => Close(loadPopup, main), "ui_menu_back");
        // The save-entry prefab is built once here and handed to the load page as its template,
        // along with a padding of 4.
        Kit.Set(loadGame, "containerSaveList", list, "saveTemplate", SaveTemplate(), "savePadding", 4f, "buttonLoad", load, "buttonDelete", delete,
            "modalTitleLocaleId", "ui_modal_delete_title", "modalContentLocaleId", "ui_modal_delete_content");
        loadView.ShowBehavior.OnStart.Event.AddListener(loadGame.OnPanelInitialize);
        BuildSettings(settingsView, main);
        canvas.gameObject.AddComponent<UIResolutionChange>();
    }

    /// <summary>
    /// Hides the main view before showing the page, and Close reverses this, so only one of the two
    /// is up at a time.
    /// </summary>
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
        // Children are made in the order Title, Previous, Value, Next; Value depends on the
        // "Value" child existing.
        Transform row = Kit.Obj(name, parent).transform;
        BootScene.Label("Title", row, titleId);
        Kit.Button("Previous", row, previous, "<");
        Kit.Text("Value", row);
        Kit.Button("Next", row, next, ">");
        return row;
    }

    /// <summary>
    /// Transform.Find returns null when no child is named "Value", and GetComponent would then
    /// throw. Every row built by Row has one.
    /// </summary>
    private static TextMeshProUGUI Value(Transform row) => row.Find("Value").GetComponent<TextMeshProUGUI>();

    /// <summary>
    /// For example Override("ui_custom_harsh", 1.5f) gives one choice whose override list sets both
    /// the hunger-loss and the thirst-loss properties to 1.5.
    /// </summary>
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
            // The entry is 600 by 60 units. Its Name and Time texts are given to
            // UILoadMenuListItem, and a click is routed to the item's "OnClick" by method name.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 60f);
            root.AddComponent<Image>();
            Button button = root.AddComponent<Button>();
            var item = Kit.Add<UILoadMenuListItem>(root, "uiLabelName", Kit.Text("Name", root.transform), "uiLabelTimestamp", Kit.Text("Time", root.transform));
            button.onClick.AddPersistentListener(item, "OnClick");
        });
    }

    // The settings menu: a page each for the game's and the graphics settings (UIMainMenuSettings with a row per setting) and for the key bindings.
    // The pause menu holds it too; back shows the menu it was opened from (none for the pause menu, which stays up under it).
    public static void BuildSettings(UIView settings, UIView main)
    {
        // The tab buttons sit in their own Tabs object, separate from the three pages they switch
        // between.
        Transform tabs = Kit.Obj("Tabs", settings.transform).transform;
        UIView game = Kit.View("Game", settings.transform);
        UIView graphics = Kit.View("Graphics", settings.transform);
        UIView controls = Kit.View("Controls", settings.transform);
        var pages = new[] { game, graphics, controls };
        // Compares by reference, shows the page asked for and hides the other two, so exactly one
        // page is up after each tab press.
        System.Action<UIView> open = page => { foreach (UIView p in pages) { if (p == page) { p.Show(); } else { p.Hide(); } } };
        // Each time the settings view starts showing, it opens on the game page, whichever page
        // was open before.
        settings.ShowBehavior.OnStart.Event.AddListener(() => open(game));
        BootScene.Button("Game", tabs, () => open(game), "ui_settings_game");
        BootScene.Button("Graphics", tabs, () => open(graphics), "ui_settings_graphics");
        BootScene.Button("Controls", tabs, () => open(controls), "ui_settings_controls");
        BootScene.Button("Back", tabs, () => { settings.Hide(); main?.Show(); }, "ui_menu_back");

        // The page variable is reused: rows are added under the game page first and reassigned to
        // the graphics page further down.
        Transform page = game.transform;
        UIMainMenuSettings gameMenu = SettingsPage(game, "game");
        // Each tuple gives the row's object name and its setting id, all under the "game" manager.
        foreach (var (name, id) in new[] { ("Language", "game_language"), ("VoiceLanguage", "game_voice_language"), ("Subtitles", "game_subtitles"),
            ("Units", "game_units"), ("InvertX", "controls_invert_x"), ("InvertY", "controls_invert_y") })
        {
            OptionRow(name, page, "game", id);
        }
        // SliderRow defaults its manager to "game", so these sliders need no manager argument.
        SliderRow("Sensitivity", page, "controls_sensitivity");
        SliderRow("Smoothing", page, "controls_smoothing");
        SliderRow("Headbob", page, "game_headbob");
        OptionRow("Crouch", page, "game", "controls_crouch");
        OptionRow("Sprint", page, "game", "controls_sprint");
        OptionRow("Binoculars", page, "game", "controls_binoculars");
        OptionRow("Compass", page, "game", "controls_compass");
        OptionRow("Watch", page, "game", "controls_watch");
        // ToggleRow always uses the "game" manager, so every toggle belongs to the game page's
        // settings.
        foreach (var (name, id) in new[] { ("Crosshair", "hud_crosshair"), ("ControlHints", "hud_controls"), ("LogAfflictions", "log_afflictions"),
            ("LogSanity", "log_sanity"), ("LogConsumption", "log_consumption"), ("LogLoot", "log_loot"), ("NotifyJournal", "notify_journal"),
            ("NotifyMapping", "notify_mapping"), ("NotifyQuests", "notify_quests") })
        {
            ToggleRow(name, page, id);
        }
        // The Buttons object is parented to the menu's own transform, which is the page, after all
        // rows, so it comes last among the page's children.
        SettingsButtons(gameMenu);

        page = graphics.transform;
        UIMainMenuSettings graphicsMenu = SettingsPage(graphics, "graphics");
        // The quality handler sits on the graphics page and points at the same setting id as the
        // Quality row below.
        Kit.Add<MelleLio.Engine.Settings.Graphics.GraphicsQualityHandler>(graphics.gameObject, "settingManagerId", "graphics", "settingId", "graphics_quality");
        DisplayRow(page);
        OptionRow("Vsync", page, "graphics", "graphics_vsync");
        // Fov passes "graphics" explicitly because SliderRow would otherwise put it under the game
        // manager.
        SliderRow("Fov", page, "graphics_fov", "graphics");
        // Kept so each detailed graphics row below can name it as its preset parent.
        UISettingOption quality = OptionRow("Quality", page, "graphics", "graphics_quality");
        foreach (var (name, id) in new[] { ("Textures", "graphics_textures"), ("Environment", "graphics_environment"), ("Shadows", "graphics_shadows"),
            ("ContactShadows", "graphics_contact_shadows"), ("AntiAliasing", "graphics_antialiasing"), ("PostProcess", "graphics_postprocess"),
            ("Terrain", "graphics_terrain"), ("Tessellation", "graphics_tessellation"), ("Clouds", "graphics_clouds"), ("VolumetricLights", "graphics_volumetric_lights") })
        {
            // Every detailed row gets the quality row as its preset parent, with 3 as its custom
            // override value.
            Kit.Set(OptionRow(name, page, "graphics", id), "hasPresetParent", true, "presetParent", quality, "presetParentCustomOverrideValue", 3);
        }
        SettingsButtons(graphicsMenu);

        // The controls page sets its component's public fields directly rather than through
        // Kit.Set.
        var bindings = controls.gameObject.AddComponent<UIMainMenuSettingsControls>();
        GameObject list = Kit.Obj("List", controls.transform);
        list.AddComponent<RectTransform>();
        bindings.buttonContainer = list;
        bindings.buttonTemplate = BindingTemplate();
        bindings.separatorTemplate = SeparatorTemplate();
        bindings.bindingOverlayLocaleId = "ui_settings_rebind";
        bindings.separatorGeneralLocaleId = "ui_settings_general";
        bindings.separatorInterfaceLocaleId = "ui_settings_interface";
        Transform buttons = Kit.Obj("Buttons", controls.transform).transform;
        BootScene.Button("Defaults", buttons, bindings.Defaults, "ui_settings_defaults");
        bindings.cancelButton = BootScene.Button("Cancel", buttons, bindings.Cancel, "ui_cancel");
        bindings.applyButton = BootScene.Button("Apply", buttons, bindings.Apply, "ui_settings_apply");
        // The binding list is refreshed each time the controls page starts showing.
        controls.ShowBehavior.OnStart.Event.AddListener(bindings.OnRefresh);
    }

    /// <summary>
    /// Adds the page's settings menu, gives it a manager id and a hint label, and hooks its
    /// initialiser to the page's show event.
    /// </summary>
    private static UIMainMenuSettings SettingsPage(UIView page, string managerId)
    {
        var menu = page.gameObject.AddComponent<UIMainMenuSettings>();
        Kit.Set(menu, "managerId", managerId, "labelDescription", BootScene.Label("Description", page.transform, "ui_settings_hint"));
        page.ShowBehavior.OnStart.Event.AddListener(menu.OnPanelInitialize);
        return menu;
    }

    /// <summary>
    /// Defaults, Cancel and Apply are made as children of the menu's object and assigned to the
    /// menu's matching button fields in one Set call.
    /// </summary>
    private static void SettingsButtons(UIMainMenuSettings menu)
    {
        Transform buttons = Kit.Obj("Buttons", menu.transform).transform;
        Kit.Set(menu, "buttonDefaults", BootScene.Button("Defaults", buttons, menu.OnDefaults, "ui_settings_defaults"),
            "buttonCancel", BootScene.Button("Cancel", buttons, menu.OnCancel, "ui_cancel"),
            "buttonApply", BootScene.Button("Apply", buttons, menu.OnApply, "ui_settings_apply"));
    }

    // A setting's row: its name, and the arrows with the value between them.
    private static UISettingOption OptionRow(string name, Transform parent, string managerId, string settingId)
    {
        // The arrows capture option while it is still null; it is assigned when the component is
        // added below, after the Name, Previous, Value and Next children exist.
        Transform row = Kit.Obj(name, parent).transform;
        UISettingOption option = null;
        TextMeshProUGUI label = Kit.Text("Name", row);
        Kit.Button("Previous", row, () => option.OnPreviousValue(), "<");
        TextMeshProUGUI value = Kit.Text("Value", row);
        Kit.Button("Next", row, () => option.OnNextValue(), ">");
        option = Kit.Add<UISettingOption>(row.gameObject, "targetSettingId", settingId, "targetManagerId", managerId, "labelName", label, "labelValue", value);
        return option;
    }

    // A slider with a step button on each side.
    private static void SliderRow(string name, Transform parent, string settingId, string managerId = "game")
    {
        Transform row = Kit.Obj(name, parent).transform;
        TextMeshProUGUI label = Kit.Text("Name", row);
        Slider slider = null;
        // Steps of 0.1 on a slider with Unity's default 0–1 range. The slider clamps the value, so
        // 0.95 plus 0.1 gives 1.
        Kit.Button("Less", row, () => slider.value -= 0.1f, "-");
        slider = Kit.Obj("Slider", row).AddComponent<Slider>();
        TextMeshProUGUI value = Kit.Text("Value", row);
        Kit.Button("More", row, () => slider.value += 0.1f, "+");
        var setting = Kit.Add<UISettingSlider>(row.gameObject, "targetSettingId", settingId, "targetManagerId", managerId, "labelName", label, "labelValue", value, "slider", slider);
        // The float argument is ignored and the slider itself is passed. This runs for drags and
        // step buttons alike, because setting Slider.value fires onValueChanged when the value
        // changes; a clamped step that changes nothing does not fire.
        slider.onValueChanged.AddListener(x => setting.OnValueChanged(slider));
    }

    private static void ToggleRow(string name, Transform parent, string settingId)
    {
        Transform row = Kit.Obj(name, parent).transform;
        TextMeshProUGUI label = Kit.Text("Name", row);
        GameObject box = Kit.Obj("Toggle", row);
        box.AddComponent<RectTransform>();
        box.AddComponent<Image>();
        Toggle toggle = box.AddComponent<Toggle>();
        var setting = Kit.Add<UISettingToggle>(row.gameObject, "targetSettingId", settingId, "targetManagerId", "game", "labelName", label, "toggleValue", toggle);
        // As with the slider, the toggle itself is passed rather than the new bool.
        toggle.onValueChanged.AddListener(x => setting.OnValueChanged(toggle));
    }

    // Resolution and window mode, applied together through the graphics manager.
    private static void DisplayRow(Transform parent)
    {
        // One row holds two sub-rows, Resolution and Mode, each with its own arrows and Value
        // text. Their lambdas capture display, which is assigned once both sub-rows exist.
        Transform row = Kit.Obj("Display", parent).transform;
        TextMeshProUGUI label = Kit.Text("Name", row);
        MelleLio.UI.MainMenu.Settings.UISettingGroupDisplay display = null;
        Transform resolution = Kit.Obj("Resolution", row).transform;
        Kit.Button("Previous", resolution, () => display.OnPreviousValueResolution(), "<");
        TextMeshProUGUI resolutionValue = Kit.Text("Value", resolution);
        Kit.Button("Next", resolution, () => display.OnNextValueResolution(), ">");
        Transform mode = Kit.Obj("Mode", row).transform;
        Kit.Button("Previous", mode, () => display.OnPreviousValueFullscreen(), "<");
        TextMeshProUGUI modeValue = Kit.Text("Value", mode);
        Kit.Button("Next", mode, () => display.OnNextValueFullscreen(), ">");
        // The modes are listed in order: exclusive fullscreen, borderless (FullScreenWindow) and
        // windowed. The arrows step through them by that order.
        display = Kit.Add<MelleLio.UI.MainMenu.Settings.UISettingGroupDisplay>(row.gameObject, "targetSettingId", "graphics_display", "targetManagerId", "graphics",
            "labelName", label, "labelValueResolution", resolutionValue, "labelValueFullscreen", modeValue,
            "fullscreenModes", new List<MelleLio.UI.MainMenu.Settings.UISettingGroupDisplay.FullScreenDescriptor>
            {
                Mode("settings_mode_fullscreen", FullScreenMode.ExclusiveFullScreen), Mode("settings_mode_borderless", FullScreenMode.FullScreenWindow),
                Mode("settings_mode_windowed", FullScreenMode.Windowed),
            });
    }

    private static MelleLio.UI.MainMenu.Settings.UISettingGroupDisplay.FullScreenDescriptor Mode(string localeId, FullScreenMode mode)
    {
        return new MelleLio.UI.MainMenu.Settings.UISettingGroupDisplay.FullScreenDescriptor { nameLocaleId = localeId, displaymode = mode };
    }

    // The controls page's list entries (prefabs): an action's name with its key on a button, and a section title.
    private static GameObject BindingTemplate()
    {
        // The key button is made without a label, so the "Label" text added under it here is its
        // only text. UISettingBinding receives it as bindingLabel.
        return EngineHost.Prefab("Binding", root =>
        {
            root.AddComponent<RectTransform>();
            TextMeshProUGUI name = Kit.Text("Name", root.transform);
            Button key = Kit.Button("Key", root.transform);
            Kit.Add<UISettingBinding>(root, "nameLabel", name, "bindingLabel", Kit.Text("Label", key.transform));
        });
    }

    /// <summary>
    /// A section title: a Label text followed by a Line object with an Image.
    /// </summary>
    private static GameObject SeparatorTemplate()
    {
        return EngineHost.Prefab("Separator", root =>
        {
            root.AddComponent<RectTransform>();
            Kit.Text("Label", root.transform);
            Kit.Obj("Line", root).AddComponent<Image>();
        });
    }
}
