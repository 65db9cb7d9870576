/*
 * Sets up the health side of play. It tunes the survivor's health regeneration, then builds the
 * volumes around the shelter, the survivor's effect descriptors, the HUD's stat bars, sanity and
 * afflictions views and notices, and the death menu, in that order. The shelter is found through
 * waterEntity and the HUD hangs under subtitle's parent, so both must be set before
 * BuildHealthPart runs. The lambdas given for UIGlobals_OnHideHud, UIGlobals_OnShowHud and
 * UIGlobals_OnDeath turn the HUD canvas off and on and open the death view.
 */
using System.Collections.Generic;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor.Effects;
using MelleLio.Game.Survivor.Health;
using MelleLio.Game.Survivor.Interaction;
using MelleLio.UI.HUD;
using MelleLio.UI.MainMenu;
using UnityEngine;
using UnityEngine.UI;

// Health's part of the island: the shelter's interior, a hot spring that warms and treats hypothermia, a vent whose fumes wear the
// survivor out, embers that burn; the HUD's stat bars, sanity overlay, afflictions list and notices; the death menu; the survivor's effects and voice lines.
public static partial class Gameplay
{
    static partial void BuildHealthPart(GameObject player)
    {
        // Health regenerates at 0.1 per hour.
        Kit.Set(player.GetComponent<SurvivorHealth>(), "healthRegenPerHour", 0.1f, "sessionTrackingOnInsanityReached", "");
        // The world volumes come first, then the effects, the HUD and the death menu.
        BuildHealthWorld();
        BuildHealthEffects(player);
        BuildHealthHud(subtitle.transform.parent);
        BuildDeathMenu();
    }

    private static void BuildHealthWorld()
    {
        // This needs a sibling named Shelter under waterEntity's parent.
        GameObject shelter = waterEntity.transform.parent.Find("Shelter").gameObject;
        GameObject interior = Kit.Obj("Interior", shelter);
        // The trigger box is 4 by 4 and 3 tall, with its centre at height 1.5, so it spans heights
        // 0 to 3 from the shelter's origin.
        Kit.Add<BoxCollider>(interior, "size", new Vector3(4f, 3f, 4f), "center", new Vector3(0f, 1.5f, 0f), "isTrigger", true);
        Kit.Add<InteriorVolume>(interior);

        // The three volumes are parented to the shelter's parent, not to the shelter.
        Transform island = shelter.transform.parent;
        // The two restore volumes both tick every second and differ only in the health action they
        // apply. IsActive is set on the component Kit.Add returns.
        Kit.Add<SurvivorStatsRestoreVolume>(Volume("HotSpring", island, new Vector3(-20f, 0f, -20f)), "secondsInterval", 1, "healthAction", GameData.ActSpring).IsActive = true;
        Kit.Add<SurvivorStatsRestoreVolume>(Volume("Vent", island, new Vector3(20f, 0f, -40f)), "secondsInterval", 1, "healthAction", GameData.ActFumes).IsActive = true;
        // Embers burn what stands in them (through the survivor's damage intake).
        Kit.Add<SurvivorDamageVolume>(Volume("Embers", island, new Vector3(-40f, 0f, 20f)), "damagePerSecond", 0.1f).IsActive = true;
    }

    /// <summary>
    /// Every volume uses the same 6 by 6 trigger box, 2 tall, with its centre at height 1, so it
    /// rests on the ground at the given position.
    /// </summary>
    private static GameObject Volume(string name, Transform parent, Vector3 position)
    {
        GameObject volume = Kit.Obj(name, parent);
        Place(volume, position, 0f);
        Kit.Add<BoxCollider>(volume, "size", new Vector3(6f, 2f, 6f), "center", new Vector3(0f, 1f, 0f), "isTrigger", true);
        return volume;
    }

    // Effects: the death's and sanity's (played by health), and the cold's voice line when warmth runs low.
    private static void BuildHealthEffects(GameObject player)
    {
        // The effect uses the first Camera found under the player, and the shake component goes on
        // that camera's object.
        Camera camera = player.GetComponentInChildren<Camera>();
        // The X weight stays at 0. The Y weight falls from 0 to -0.5, and with the keys' flat
        // tangents it reaches -0.25 halfway along the curve.
        var shake = Kit.Add<SurvivorEffectCameraBase>(camera.gameObject, "maxWeight", 1f,
            "animationCurveWeightX", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f)),
            "animationCurveWeightY", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, -0.5f)));
        SurvivorEffects effects = player.GetComponent<SurvivorEffects>();
        // Post Death runs the shake for 3. Effector Sanity is audio only, with a 60 cooldown. Cold
        // is tied to warmth within 0 to 0.9 with chance 1, so at 0.95 warmth it stays silent.
        effects.EffectDescriptors.AddRange(new[]
        {
            Kit.Set(new SurvivorEffectDescriptor(), "name", "Post Death", "id", "eff_post_death", "type", SurvivorEffectDescriptor.EffectType.camera,
                "targetAsCamera", shake, "duration", 3, "dialoguesList", new List<DialogueClip>()),
            Kit.Set(new SurvivorEffectDescriptor(), "name", "Effector Sanity", "id", "eff_effector_sanity", "type", SurvivorEffectDescriptor.EffectType.audioOnly,
                "cooldownDuration", 60f, "dialoguesList", new List<DialogueClip> { GameData.LineVoices }),
            Kit.Set(new SurvivorEffectDescriptor(), "name", "Cold", "id", "eff_cold", "type", SurvivorEffectDescriptor.EffectType.audioOnly,
                "duration", 20, "chance", 1f, "cooldownDuration", 120f, "isStatTied", true, "targetStat", GameData.Warmth, "statRange", new Vector2(0f, 0.9f),
                "dialoguesList", new List<DialogueClip> { GameData.LineCold }),
        });
        // The scene's list is read when the component is enabled.
        effects.enabled = false;
        // Turning the component off and then on makes Unity call its OnDisable and OnEnable again,
        // even though it was already enabled.
        effects.enabled = true;
    }

    // The HUD: a bar a stat, the sanity overlay, the afflictions list shown while ui_affhud is held, and the notices.
    private static void BuildHealthHud(Transform hud)
    {
        // Each stat in GameData.Stats gets a bar named by its id and labelled with its locale
        // name.
        GameObject stats = Panel("Stats", hud);
        foreach (Stat stat in GameData.Stats.Contents)
        {
            UIProgressBar bar = Bar(stat.Id, stats.transform);
            Label("Name", bar.transform, stat.NameStringLocaleId);
            Kit.Add<UIFirstPersonStat>(bar.gameObject, "targetStat", stat, "progressBar", bar, "blinkerView", Kit.View("Blinker", bar.transform), "blinkerTreshold", 0.25f);
        }
        UIView sanity = Kit.View("Sanity", hud, true);
        Kit.Add<UIFirstPersonSanity>(sanity.gameObject, "baseView", sanity, "overlayView", Kit.View("Voices", sanity.transform));

        // The NoAfflictions view becomes the list's hideView.
        UIView list = Kit.View("Afflictions", hud);
        UIView none = Kit.View("NoAfflictions", hud);
        // The affliction template is built once. It needs a RectTransform for UI layout, and holds
        // a treatment bar with a Blink view on its value image, plus an icon and a name text.
        GameObject template = EngineHost.Prefab("Affliction", go =>
        {
            go.AddComponent<RectTransform>();
            UIProgressBar bar = Bar("Treatment", go.transform);
            Kit.View("Blink", bar.ValueTarget.transform, true);
            Kit.Add<UIHUDAfflictionInstance>(go, "icon", Kit.Obj("Icon", go).AddComponent<Image>(), "treatmentBar", bar, "text", Kit.Text("Name", go.transform));
        });
        Kit.Add<UIHUDAffliction>(list.gameObject, "afflictionTemplate", template, "hideView", none);

        // The queue is built only if none is found; FindObjectOfType only sees active objects.
        if (Object.FindObjectOfType<UIHUDNotificationQueue>() == null)
        {
            GameObject notice = EngineHost.Prefab("Notice", go =>
            {
                go.AddComponent<RectTransform>();
                go.AddComponent<UIView>();
                Kit.Add<UIHUDNotificationInstance>(go, "uiImage", Kit.Obj("Icon", go).AddComponent<Image>(),
                    "uiLabel", Kit.Text("Label", go.transform), "uiCategoryLabel", Kit.Text("Category", go.transform));
            });
            // The queue sits at NoticeArea/Notices, each notice lasts 3, and the HUD canvas is
            // passed in.
            Kit.Add<UIHUDNotificationQueue>(Panel("Notices", Panel("NoticeArea", hud).transform), "notificationTemplate", notice, "notificationDuration", 3f,
                "hudCanvas", hud.GetComponent<Canvas>());
        }
        // As with the queue, the big notice is built only if no active UIHUDNotificationBig is
        // found.
        if (Object.FindObjectOfType<UIHUDNotificationBig>() == null)
        {
            UIView big = Kit.View("BigNotice", hud);
            Kit.Add<UIHUDNotificationBig>(big.gameObject, "notificationDuration", 3f, "uiImage", Kit.Obj("Icon", big.gameObject).AddComponent<Image>(),
                "uiLabel", Kit.Text("Label", big.transform), "uiCategoryLabel", Kit.Text("Category", big.transform),
                "uiControlLabel", Kit.Text("Control", big.transform));
        }

        // What the Doozy graph does with the HUD's events: death (and the binoculars) hide it, the binoculars show it again.
        Canvas canvas = hud.GetComponent<Canvas>();
        On("UIGlobals_OnHideHud", () => canvas.enabled = false);
        On("UIGlobals_OnShowHud", () => canvas.enabled = true);
    }

    /// <summary>
    /// Bar makes a panel whose three child images are the value, min cap and max cap targets; both
    /// the stat bars and the affliction treatment bars use it.
    /// </summary>
    private static UIProgressBar Bar(string name, Transform parent)
    {
        GameObject bar = Panel(name, parent);
        Image Part(string part) => Panel(part, bar.transform).AddComponent<Image>();
        return Kit.Add<UIProgressBar>(bar, "valueTarget", Part("Value"), "minCapTarget", Part("MinCap"), "maxCapTarget", Part("MaxCap"));
    }

    // The death menu: the day survived, load the newest save or the latest checkpoint (off when the session has none), or quit.
    private static void BuildDeathMenu()
    {
        // The death view is given a null parent rather than the HUD.
        UIView view = Kit.View("Death", null);
        Label("Title", view.transform, "ui_death_title");
        GameObject buttons = Panel("Buttons", view.transform);
        Button load = LabelButton("Load", buttons.transform, "ui_death_load");
        Button checkpoint = LabelButton("Checkpoint", buttons.transform, "ui_death_checkpoint");
        Button quit = LabelButton("Quit", buttons.transform, "ui_death_quit");
        // The Load button is passed both as loadButton and as deathMenuLoad.
        UIMainMenuPause menu = Kit.Add<UIMainMenuPause>(view.gameObject, "isDeathMenu", true, "sceneGameplayIslandHandle", GameStart.GameplayScene,
            "sceneMainMenu", GameStart.MainMenuScene, "loadButton", load.gameObject, "deathMenuLoad", load.gameObject, "deathMenuCheckpoint", checkpoint.gameObject,
            "parentView", view, "daysLabel", Kit.Text("Days", view.transform), "daysLocaleId", "ui_day");
        load.onClick.AddListener(menu.OnContinue);
        checkpoint.onClick.AddListener(menu.OnLoadLatest);
        quit.onClick.AddListener(menu.OnQuitToMenu);
        // Each time the view starts showing, the menu is shown and then the day count is
        // refreshed, so the label always shows the current day.
        view.ShowBehavior.OnStart.Event.AddListener(() =>
        {
            menu.Show();
            menu.UpdateDays();
        });
        // The death view opens on UIGlobals_OnDeath.
        On("UIGlobals_OnDeath", () => view.Show());
    }
}
