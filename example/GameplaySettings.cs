/*
 * Adds the settings handlers to the gameplay scene. Each one is a SettingsHandler created by
 * Handler<T>, naming a manager ("game" or "graphics") and a setting id. Control, logging and
 * notification handlers go on the player. Tool handlers go on every binoculars, compass and watch
 * found under it. Graphics handlers go on the object that holds the component they act on: the
 * camera, the sun, the sky, the post-process volume and the terrain. The code then fills the
 * tutorial window's list, places a signpost that asks for one tutorial, and builds the pause
 * menu's Tutorials and Settings pages. It needs the player, subtitle, pauseView and an EnviroSky
 * to exist already.
 */
using Doozy.Engine.UI;
using MelleLio.Engine.Settings;
using MelleLio.Engine.Settings.Game;
using MelleLio.Engine.Settings.Graphics;
using MelleLio.Game.Mechanics;
using MelleLio.Game.Mechanics.Equipables;
using MelleLio.Game.Mechanics.Interactables;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

// The settings' handlers that sit in the gameplay scene (on the player, its camera, the sun, the sky, the HUD), the tutorials the
// tutorial window holds with a signpost that asks for one, and the pause menu's tutorials and settings pages.
public static partial class Gameplay
{
    static partial void BuildSettingsPart(GameObject player)
    {
        Handler<AudioLanguageHandler>(player, "game", "game_voice_language");
        Handler<SubtitlesHandler>(player, "game", "game_subtitles");
        Handler<ControlsInvertXHandler>(player, "game", "controls_invert_x");
        Handler<ControlsInvertYHandler>(player, "game", "controls_invert_y");
        Handler<ControlsSensitivityHandler>(player, "game", "controls_sensitivity");
        Handler<ControlsSmoothingHandler>(player, "game", "controls_smoothing");
        Handler<HeadbobHandler>(player, "game", "game_headbob");
        Handler<CrouchToggleHoldHandler>(player, "game", "controls_crouch");
        Handler<SprintToggleHoldHandler>(player, "game", "controls_sprint");
        // The hand-held tools in the survivor's hands (from the other parts of the island), each with its toggle-or-hold choice.
        foreach (var item in player.GetComponentsInChildren<ItemBinoculars>(true))
        {
            // includeInactive is true, so tools not currently shown also get a handler; each
            // handler goes on the tool's own object, one per instance.
            Handler<BinocsToggleHoldHandler>(item.gameObject, "game", "controls_binoculars");
        }
        foreach (var item in player.GetComponentsInChildren<ItemCompass>(true))
        {
            Handler<CompassToggleHoldHandler>(item.gameObject, "game", "controls_compass");
        }
        foreach (var item in player.GetComponentsInChildren<ItemWatch>(true))
        {
            Handler<WatchToggleHoldHandler>(item.gameObject, "game", "controls_watch");
        }
        Handler<ToggleLoggingAfflictionsHandler>(player, "game", "log_afflictions");
        Handler<ToggleLoggingSanityHandler>(player, "game", "log_sanity");
        Handler<ToggleLoggingConsumptionHandler>(player, "game", "log_consumption");
        Handler<ToggleLoggingLootHandler>(player, "game", "log_loot");
        Handler<ToggleJournalNotificationsHandler>(player, "game", "notify_journal");
        Handler<ToggleMappingNotificationsHandler>(player, "game", "notify_mapping");
        Handler<ToggleQuestNotificationsHandler>(player, "game", "notify_quests");

        // Takes the camera from SurvivorCore, so the player must have been built with its core
        // already.
        GameObject camera = player.GetComponent<MelleLio.Game.Survivor.SurvivorCore>().CameraInstance.gameObject;
        // Each graphics component is added just before its handler, on the same object.
        camera.AddComponent<FOVController>();
        Handler<FovHandler>(camera, "graphics", "graphics_fov");
        camera.AddComponent<PostProcessLayer>();
        Handler<AntiAliasingHandler>(camera, "graphics", "graphics_antialiasing");
        camera.AddComponent<NGSS_ContactShadows>();
        Handler<ShadowContactHandler>(camera, "graphics", "graphics_contact_shadows");

        GameObject sun = Kit.Obj("Sun");
        sun.AddComponent<Light>();
        sun.AddComponent<NGSS_Directional>();
        Handler<ShadowHandler>(sun, "graphics", "graphics_shadows");
        sun.AddComponent<EnviroSkyMgr>();
        Handler<VolumetricLightsHandler>(sun, "graphics", "graphics_volumetric_lights");
        // Needs an EnviroSky already in the scene; with none, FindObjectOfType returns null and
        // reading .gameObject throws.
        Handler<VolumetricCloudsHandler>(Object.FindObjectOfType<EnviroSky>().gameObject, "graphics", "graphics_clouds");
        GameObject post = Kit.Obj("PostProcess");
        post.AddComponent<PostProcessVolume>();
        Handler<PostProcessHandler>(post, "graphics", "graphics_postprocess");
        GameObject terrain = Kit.Obj("Terrain");
        // The Terrain component sits on a Tile child, while its handler is on the parent Terrain
        // object.
        Kit.Obj("Tile", terrain).AddComponent<Terrain>();
        Handler<TerrainHandler>(terrain, "graphics", "graphics_terrain");

        // The HUD is found as the subtitle's parent, so the crosshair and control hints end up
        // beside it.
        Transform hud = subtitle.transform.parent;
        GameObject crosshair = Kit.Obj("Crosshair", hud);
        crosshair.AddComponent<RectTransform>();
        crosshair.AddComponent<Image>();
        Handler<ToggleCrosshairHandler>(crosshair, "game", "hud_crosshair");
        Handler<ToggleControlsHandler>(Label("ControlHints", hud, "ui_hud_controls").gameObject, "game", "hud_controls");

        // The tutorial window keeps time stopped while the pause menu is up (its pause canvas), and the pause menu lists the tutorials to read again.
        var window = hud.Find("Tutorial").GetComponent<TutorialWindow>();
        window.tutorialList.Add(new TutorialWindow.Tutorial { id = "tut_shelter", title = "tut_shelter_title", message = "tut_shelter_text" });
        window.tutorialList.Add(new TutorialWindow.Tutorial { id = "tut_cold", title = "tut_cold_title", message = "tut_cold_text" });
        // Those the survivor's health, the compass and the mapping ask for.
        foreach (string id in new[] { "tut_health", "tut_energy", "tut_warmth", "tut_stats", "tut_sanity", "tut_afflictions", "tut_map", "tut_survey" })
        {
            // Ids follow one pattern, for example "tut_map" gives "tut_map_title" and
            // "tut_map_text".
            window.tutorialList.Add(new TutorialWindow.Tutorial { id = id, title = id + "_title", message = id + "_text" });
        }
        window.pauseCanvas = pauseView.Canvas;
        GameObject sign = Kit.Obj("Signpost");
        sign.transform.position = new Vector3(-30f, 0f, -30f);
        // The Interactable layer is the one the player's SurvivorInteraction mask picks up, which
        // lets the signpost be aimed at.
        sign.layer = LayerMask.NameToLayer("Interactable");
        Kit.Add<BoxCollider>(sign, "size", new Vector3(0.3f, 2f, 0.3f), "center", new Vector3(0f, 1f, 0f));
        Kit.Add<Toy>(sign);
        // The hover tutorial id matches the first tutorial added to the window above.
        Kit.Add<InteractionTrigger>(sign, "interactableTarget", Kit.Add<InteractionEntity>(sign, "hoverTitleLocaleId", "entity_signpost",
            "hoverDescriptionLocaleId", "entity_read", "hoverTutorialId", "tut_shelter"));

        UIView pause = pauseView;
        UIView page = Kit.View("Tutorials", pause.transform);
        var tutorials = page.gameObject.AddComponent<UIMainMenuTutorials>();
        GameObject list = Kit.Obj("List", page.transform);
        list.AddComponent<RectTransform>();
        tutorials.tutorialContents = list.transform;
        // Each list entry is a TutorialMenuItem with an image and a title; its Button calls
        // OnClick on the item through a persistent listener added by name.
        tutorials.tutorialTemplate = EngineHost.Prefab("Tutorial", root =>
        {
            root.AddComponent<RectTransform>();
            root.AddComponent<Image>();
            var item = root.AddComponent<TutorialMenuItem>();
            item.sprite = Kit.Obj("Image", root).AddComponent<Image>();
            item.text = Kit.Text("Title", root.transform);
            root.AddComponent<Button>().onClick.AddPersistentListener(item, "OnClick");
        });
        // The list is filled each time the page starts to show.
        page.ShowBehavior.OnStart.Event.AddListener(tutorials.OnPanelInitialize);
        LabelButton("Back", page.transform, "ui_menu_back").onClick.AddListener(() => page.Hide());
        // The Tutorials and Settings buttons go under the pause view's Buttons child, next to its
        // existing buttons.
        LabelButton("Tutorials", pause.transform.Find("Buttons"), "ui_pause_tutorials").onClick.AddListener(() => page.Show());
        UIView settings = Kit.View("Settings", pause.transform);
        MainMenu.BuildSettings(settings, null);
        LabelButton("Settings", pause.transform.Find("Buttons"), "ui_menu_settings").onClick.AddListener(() => settings.Show());
        // Resuming lets time run again when a tutorial read from the pause menu was closed while it was up.
        pause.HideBehavior.OnStart.Event.AddListener(() =>
        {
            // Closing the pause menu also hides both of its pages, so neither is left open the
            // next time it shows.
            page.Hide(true);
            settings.Hide(true);
            // Time runs again only if the tutorial window is not showing; an open tutorial keeps
            // it stopped.
            if (!window.GetComponent<UIView>().IsVisible)
            {
                Time.timeScale = 1f;
            }
        });
    }

    /// <summary>
    /// Adds handler T to the object with its manager id and setting id, and returns it.
    /// </summary>
    private static T Handler<T>(GameObject go, string managerId, string settingId) where T : SettingsHandler
    {
        return Kit.Add<T>(go, "settingManagerId", managerId, "settingId", settingId);
    }
}
