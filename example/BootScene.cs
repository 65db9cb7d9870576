/*
 * Builds the boot scene's lasting objects in a set order. It starts with the settings managers and
 * the handlers bound to them, then adds localization, units, Control with its overlay, audio,
 * saves, scenes and cutscenes. It ends with the Globals canvas holding the modal window, the fade,
 * the splash and the loading screen. It reads the collections and the schema from BootData, so
 * BootData.Create must run first. Label and Button attach a localization listener to each text, so
 * visible strings are given as string ids from BootData.
 */
using Doozy.Engine.UI;
using MelleLio.Audio;
using MelleLio.Engine.Localization;
using MelleLio.Engine.Saves;
using MelleLio.Engine.Scenes;
using MelleLio.Engine.Settings;
using MelleLio.Engine.Settings.Game;
using MelleLio.Engine.Settings.Graphics;
using MelleLio.UI.Globals.Modal;
using MelleLio.UI.Localization;
using Rewired.Components;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.UI;
using GameSceneManager = MelleLio.Engine.Scenes.SceneManager;

// The boot scene: the objects that live for the whole run (Control, settings, localization, saves, scenes, audio, modal window, fades...).
public static partial class BootScene
{
    public static void Build()
    {
        // Settings come first: the handlers below look their manager up when they are enabled.
        GameObject settings = Kit.Obj("Settings");
        // The master sits on the parent, and each child manager takes an id ("game" or
        // "graphics"); every handler below names its manager by that exact string.
        Kit.Add<SettingsManagerMaster>(settings);
        Kit.Add<SettingsManager>(Kit.Obj("Game", settings), "settingsList", BootData.GameSettings, "settingsManagerId", "game");
        GameObject graphics = Kit.Obj("Graphics", settings);
        // Each graphics handler pairs the "graphics" manager with a settingId that must equal a
        // setting id in BootData.GraphicsSettings, such as "graphics_vsync".
        Kit.Add<SettingsManager>(graphics, "settingsList", BootData.GraphicsSettings, "settingsManagerId", "graphics", "handleResolution", true);
        Kit.Add<FramelimitHandler>(graphics, "settingManagerId", "graphics", "settingId", "graphics_vsync");
        Kit.Add<TextureHandler>(graphics, "settingManagerId", "graphics", "settingId", "graphics_textures");
        Kit.Add<EnvironmentHandler>(graphics, "settingManagerId", "graphics", "settingId", "graphics_environment");
        // The last pair passes "_TessellationFactor" as the handler's global tessellation factor
        // id.
        Kit.Add<TessellationHandler>(graphics, "settingManagerId", "graphics", "settingId", "graphics_tessellation", "globalTessellationFactorId", "_TessellationFactor");

        GameObject localization = Kit.Obj("Localization");
        // The default locale must be one of the schema's locale ids, here the English one.
        Kit.Add<LocalizationManager>(localization, "localizationSchema", BootData.Localization, "defaultLocale", BootData.English);
        // Bound to game_language, whose two profiles carry the same locale ids the schema uses.
        Kit.Add<LanguageHandler>(localization, "settingManagerId", "game", "settingId", "game_language");

        GameObject units = Kit.Obj("Units");
        // Each format id must match a row in BootData's Strings; the field names are passed
        // exactly as the component spells them.
        Kit.Add<UnitsUtils>(units, "weightMetricFormatLocaleId", "units_weight_metric", "volumeMetricFormatLocaleId", "units_volume_metric",
            "lenghtMetricFormatLocaleId", "units_length_metric", "lenghtMetricKmFormatLocaleId", "units_length_km", "tempMetricFormatLocaleId", "units_temp_metric",
            "weightImperialFormatLocaleId", "units_weight_imperial", "volumeImperialFormatLocaleId", "units_volume_imperial",
            "lenghtImperialFormatLocaleId", "units_length_imperial", "lenghtImperialMiFormatLocaleId", "units_length_mi", "tempImperialFormatLocaleId", "units_temp_imperial");
        Kit.Add<MetricsHandler>(units, "settingManagerId", "game", "settingId", "game_units");

        GameObject control = Kit.Obj("Control");
        Canvas overlay = Kit.Canvas("Overlay", control.transform);
        GameObject rebind = Kit.Obj("Rebind", overlay.transform, false);
        rebind.AddComponent<RectTransform>();
        GameObject cursor = Kit.Obj("VirtualCursor", overlay.transform);
        cursor.AddComponent<RectTransform>();
        cursor.AddComponent<Image>();
        cursor.AddComponent<PlayerMouse>();
        // Control receives the rebind overlay, the overlay's label and the virtual cursor, all
        // built under the Overlay canvas above.
        Kit.Add<Control>(control, "rebindOverlay", rebind, "rebindLabel", Kit.Text("Label", rebind.transform), "virtualCursorObject", cursor);

        // The mixer property names passed here are the names looked up on the Master mixer for
        // each volume.
        Kit.Add<AudioManager>(Kit.Obj("Audio"), "masterAudioMixer", new AudioMixer { name = "Master" }, "propertyMaster", "volume_master",
            "propertyDialogue", "volume_dialogue", "propertyMusic", "volume_music", "propertyEnvironment", "volume_environment");
        GameObject saves = Kit.Obj("Saves");
        Kit.Add<SaveManager>(saves, "saveFolderName", "Saves");
        Kit.Add<MemoryCleanup>(saves);
        Kit.Add<VolatileManager>(Kit.Obj("Volatile"));
        Kit.Add<GameSceneManager>(Kit.Obj("Scenes"), "sceneMainMenuHandle", GameStart.MainMenuScene);
        GameObject cutscenes = Kit.Obj("Cutscenes");
        // The director is added to the same Cutscenes object and handed straight to the manager.
        Kit.Add<CutsceneManager>(cutscenes, "director", cutscenes.AddComponent<PlayableDirector>());

        Canvas ui = Kit.Canvas("Globals");
        UIView modal = Kit.View("Modal", ui.transform);
        TextMeshProUGUI title = Kit.Text("Title", modal.transform);
        TextMeshProUGUI message = Kit.Text("Message", modal.transform);
        GameObject buttons = Kit.Obj("Buttons", modal.transform);
        buttons.AddComponent<RectTransform>();
        buttons.AddComponent<VerticalLayoutGroup>();
        // The OK and Cancel buttons get no click action here and take their text from ui_ok and
        // ui_cancel.
        Kit.Add<UIModalWindow>(modal.gameObject, "labelTitle", title, "labelMessage", message,
            "buttonOk", Button("Ok", buttons.transform, null, "ui_ok"), "buttonCancel", Button("Cancel", buttons.transform, null, "ui_cancel"));

        // Black at start, fading out once the game has started; the game fades it in and out around new games and deaths.
        UIView fade = Kit.View("Fade", ui.transform, true);
        // The image, raycaster and fade components all sit on the Fade view itself.
        fade.gameObject.AddComponent<Image>();
        fade.gameObject.AddComponent<GraphicRaycaster>();
        fade.gameObject.AddComponent<FadeCanvas>();
        fade.gameObject.AddComponent<GameStartFadeIn>();

        UIView splash = Kit.View("Splash", ui.transform, true);
        Label("Text", splash.transform, "ui_splash");
        splash.gameObject.AddComponent<OnDisableFade>();

        UIView loading = Kit.View("Loading", ui.transform);
        Label("Text", loading.transform, "ui_loading");
        // The loading camera starts disabled and is handed to the loading screen below.
        Camera loadingCamera = Kit.Obj("Camera", loading.transform).AddComponent<Camera>();
        loadingCamera.enabled = false;
        // Kit.Add returns the new component, so the loading screen is built and stored in the
        // scene manager's loadingScreen field in one step; the scene manager was added earlier in
        // this method.
        Kit.Set(GameSceneManager.Instance, "loadingScreen",
            Kit.Add<UILoadingScreen>(loading.gameObject, "uiView", loading, "loadingVFX", loading.gameObject.AddComponent<ParticleSystem>(), "loadingCamera", loadingCamera));
    }

    // A text showing a string of the localization schema, kept up to date by the game's listener when the language changes.
    public static TextMeshProUGUI Label(string name, Transform parent, string stringId)
    {
        // Makes the text, then binds a listener to it with the given string id; the id must exist
        // in the schema.
        TextMeshProUGUI text = Kit.Text(name, parent);
        Kit.Add<UIStaticLocalizationListener>(text.gameObject, "targetTextInstance", text, "useStaticLocalization", true, "targetStringIdentifier", stringId);
        return text;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick, string stringId)
    {
        // The button's caption is a child Label, so it also follows the language setting.
        Button button = Kit.Button(name, parent, onClick);
        Label("Label", button.transform, stringId);
        return button;
    }
}
