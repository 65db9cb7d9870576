/*
 * Builds the gameplay scene's UI and wires Control's UIGlobals events to it. BuildHud,
 * BuildCharacterScreen and BuildPauseMenu create the views and keep the character view, its tab
 * group and the pause view in static fields. BuildPauseMenu ends by calling RegisterFlow, which
 * reads those fields, so the character screen must be built before the pause menu. Each event then
 * goes through CharacterScreen or the escape handler, and both use Up to decide whether to show or
 * hide a view.
 */
using System;
using System.Collections.Generic;
using Doozy.Engine;
using Doozy.Engine.UI;
using MelleLio.UI.Globals;
using MelleLio.UI.MainMenu;
using MelleLio.UI.World.Timelapse;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The gameplay scene's screens: the HUD (notices, interaction prompt, time-lapse clocks, tutorials, subtitles), the character
// screen with its tabs, the pause menu, and the UI flow that shows the view each of Control's UIGlobals events stands for.
public static partial class Gameplay
{
    /// <summary>
    /// Every listener that On adds to GameEventMessage is recorded here, so a later RegisterFlow
    /// can remove it first and never leave the same event handled twice.
    /// </summary>
    private static readonly List<(string name, Action handler)> flow = new List<(string, Action)>();

    /// <summary>
    /// Set by the builders and read by RegisterFlow when it runs, not each time an event fires.
    /// </summary>
    private static UIView characterView;
    private static UITabGroup characterTabs;
    private static UIView pauseView;

    private static void BuildHud()
    {
        Canvas hud = Kit.Canvas("HUD");
        UIView headsUp = Kit.View("HeadsUp", hud.transform);
        // The notice's title and subtext stay up for 3 seconds.
        Kit.Add<UIHeadsUpNotification>(headsUp.gameObject, "uiView", headsUp, "uiLabel", Kit.Text("Title", headsUp.transform),
            "uiLabelSubtext", Kit.Text("Subtext", headsUp.transform), "duration", 3f);

        UIView prompt = Kit.View("Interaction", hud.transform);
        GameObject main = Panel("Main", prompt.transform);
        Image icon = Kit.Obj("Icon", main).AddComponent<Image>();
        TextMeshProUGUI label = Kit.Text("Label", main.transform);
        TextMeshProUGUI command = Kit.Text("Command", main.transform);
        TextMeshProUGUI info = Kit.Text("Info", main.transform);
        GameObject more = Panel("More", main.transform);
        Label("Label", more.transform, "ui_interaction_more");
        GameObject expanded = Panel("Expanded", prompt.transform);
        // The "More" hint sits inside the main panel. The expanded panel with its Take, Eat,
        // Harvest and Destroy buttons is a sibling of it under the prompt.
        Kit.Add<UIFirstPersonInteraction>(prompt.gameObject, "uiDoozyView", prompt, "uiLabel", label, "uiLabelCommand", command, "uiLabelInfo", info,
            "uiIcon", icon, "panelMain", main, "panelExpanded", expanded, "panelExpandCommand", more,
            "buttonExpandedPick", LabelButton("Take", expanded.transform, "ui_interaction_take"),
            "buttonExpandedEat", LabelButton("Eat", expanded.transform, "ui_interaction_eat"),
            "buttonExpandedHarvest", LabelButton("Harvest", expanded.transform, "ui_interaction_harvest"),
            "buttonExpandedDestroy", LabelButton("Destroy", expanded.transform, "ui_interaction_destroy"),
            "barCondition", Panel("Condition", prompt.transform), "barWarmth", Panel("Warmth", prompt.transform),
            "barProtection", Panel("Protection", prompt.transform), "barSprint", Panel("Sprint", prompt.transform));

        UIView sleeping = Kit.View("Sleeping", hud.transform);
        Label("Title", sleeping.transform, "ui_timelapse_sleeping");
        Kit.Add<UITimelapseSleeping>(sleeping.gameObject, "uiView", sleeping, "uiTimeLabel", Kit.Text("Clock", sleeping.transform));
        UIView fainted = Kit.View("Fainted", hud.transform);
        Label("Title", fainted.transform, "ui_timelapse_fainted");
        Kit.Add<UITimelapseFaint>(fainted.gameObject, "uiView", fainted, "uiTimeLabel", Kit.Text("Clock", fainted.transform));

        UIView tutorial = Kit.View("Tutorial", hud.transform);
        GameObject page = Panel("Page", tutorial.transform);
        page.AddComponent<VerticalLayoutGroup>();
        // The tutorial starts with an empty list, and the HUD canvas is the canvas it pauses.
        Kit.Add<TutorialWindow>(tutorial.gameObject, "tutorialList", new List<TutorialWindow.Tutorial>(),
            "labelTitle", Kit.Text("Title", page.transform), "labelContents", Kit.Text("Contents", page.transform),
            "imageScreenshot", Kit.Obj("Screenshot", page).AddComponent<Image>(), "pauseCanvas", hud);
        // Kept in the class's subtitle field for code elsewhere in the class to write to.
        subtitle = Kit.Text("Subtitle", hud.transform);
    }

    // The character screen: inventory, map and journal tabs; the survivor is paused while it is up.
    private static void BuildCharacterScreen()
    {
        // Built with no parent, so the view is a root of its own rather than part of the HUD
        // canvas.
        characterView = Kit.View("Character", null);
        Kit.Add<UICharacterPauser>(characterView.gameObject, "canvasCharacter", characterView);
        GameObject tabs = Panel("Tabs", characterView.transform);
        var pages = new List<UIView>();
        Button first = null;
        foreach (string tab in new[] { "Inventory", "Map", "Journal" })
        {
            UIView page = Kit.View(tab, characterView.transform);
            Label("Title", page.transform, "ui_character_" + tab.ToLowerInvariant());
            pages.Add(page);
            Button button = LabelButton(tab, tabs.transform, "ui_character_" + tab.ToLowerInvariant());
            // Each pass declares its own page, so each button's listener shows only its own page
            // and hides the other two.
            button.gameObject.AddComponent<UIButton>().OnClick.Event.AddListener(() => pages.ForEach(x => { if (x == page) { x.Show(); } else { x.Hide(); } }));
            // Keeps the first button created, Inventory's, as the group's starting tab.
            first = first ?? button;
        }
        characterTabs = Kit.Add<UITabGroup>(tabs, "startingTab", first, "controllerHints", new List<GameObject>());
    }

    // The pause menu: the day and difficulty, the session's stats, resume, load the latest save, quit to the main menu.
    private static void BuildPauseMenu()
    {
        pauseView = Kit.View("Pause", null);
        UIView view = pauseView;
        Label("Title", view.transform, "ui_pause_title");
        TextMeshProUGUI days = Kit.Text("Days", view.transform);
        TextMeshProUGUI stats = Kit.Text("Stats", view.transform);
        GameObject buttons = Panel("Buttons", view.transform);
        // Resume only hides the view. Loading and quitting go to UIMainMenuPause.
        LabelButton("Resume", buttons.transform, "ui_pause_resume").onClick.AddListener(() => view.Hide());
        Button load = LabelButton("LoadLatest", buttons.transform, "ui_pause_load_latest");
        Button quit = LabelButton("QuitToMenu", buttons.transform, "ui_pause_quit");
        UIMainMenuPause menu = Kit.Add<UIMainMenuPause>(view.gameObject, "sceneGameplayIslandHandle", GameStart.GameplayScene,
            "sceneMainMenu", GameStart.MainMenuScene, "loadButton", load.gameObject, "parentView", view,
            "savingStringLocaleId", "ui_menu_savegame_notice", "modalMenuTitleLocaleId", "ui_modal_quitmenu_title",
            "modalMenuContentLocaleId", "ui_modal_quitmenu_content", "daysLabel", days, "daysLocaleId", "ui_day",
            "statsLabel", stats, "statsFormatLocaleId", "ui_pause_stats");
        load.onClick.AddListener(menu.OnLoadLatest);
        quit.onClick.AddListener(menu.OnQuitToMenu);
        // The menu's labels are refreshed each time the view starts showing, so the day count is
        // current rather than the one from build time.
        view.ShowBehavior.OnStart.Event.AddListener(() =>
        {
            menu.Show();
            menu.UpdateDays();
        });
        Kit.Add<UICharacterPauser>(view.gameObject, "canvasCharacter", view);
        // Must come after both views exist. If the character view were still null here, every tab
        // event would return without doing anything.
        RegisterFlow();
    }

    // What the game's Doozy graph does with Control's events: ui_menu toggles the character screen, ui_map/ui_inventory/ui_journal
    // open it on their tab (or close it when already there), ui_escape closes the character screen or toggles the pause menu.
    private static void RegisterFlow()
    {
        // Removes the previous build's listeners before the new ones are added.
        foreach (var (name, handler) in flow)
        {
            GameEventMessage.RemoveListener(name, handler);
        }
        flow.Clear();
        // The handlers capture these locals, so they keep the views that exist at this call even
        // if the fields change later.
        UIView character = characterView;
        UITabGroup tabs = characterTabs;
        UIView pause = pauseView;
        // Tab -1 means "any tab": the event only toggles the screen. 0, 1 and 2 follow the
        // Inventory, Map and Journal order in which the tab buttons are created.
        On("UIGlobals_OnTab", () => CharacterScreen(character, tabs, pause, -1));
        On("UIGlobals_OnInventory", () => CharacterScreen(character, tabs, pause, 0));
        On("UIGlobals_OnMap", () => CharacterScreen(character, tabs, pause, 1));
        On("UIGlobals_OnJournal", () => CharacterScreen(character, tabs, pause, 2));
        On("UIGlobals_OnEscape", () =>
        {
            // Until a pause view exists, escape does nothing.
            if (pause == null)
            {
                return;
            }
            // Escape closes the character screen first. Only when the character screen is down
            // does escape toggle the pause menu.
            if (Up(character))
            {
                character.Hide();
            }
            else if (Up(pause))
            {
                pause.Hide();
            }
            else
            {
                pause.Show();
            }
        });
    }

    private static void On(string name, Action handler)
    {
        GameEventMessage.AddListener(name, handler);
        flow.Add((name, handler));
    }

    private static void CharacterScreen(UIView character, UITabGroup tabs, UIView pause, int tab)
    {
        // While the pause menu is up, the character screen ignores every event.
        if (character == null || Up(pause))
        {
            return;
        }
        // Example: the screen is on Map (CurrentTab 1) and ui_inventory arrives with tab 0. The
        // tabs differ, so the screen stays up and switches to Inventory. A second ui_inventory
        // finds CurrentTab 0 equal to 0 and hides the screen.
        if (Up(character) && (tab < 0 || tabs.CurrentTab == tab))
        {
            character.Hide();
            return;
        }
        character.Show();
        if (tab >= 0)
        {
            // Switches the tab the same way a click on its button does.
            tabs.OnTabClick(tabs.ChildButtons[tab]);
        }
    }

    private static bool Up(UIView view)
    {
        // A view that is still animating in counts as up, so a second press during the show hides
        // it instead of showing it again.
        return view.Visibility == VisibilityState.Visible || view.Visibility == VisibilityState.Showing;
    }

    private static GameObject Panel(string name, Transform parent)
    {
        GameObject panel = Kit.Obj(name, parent);
        // Gives the object a RectTransform, so UI layout and its child texts can size and place
        // it.
        panel.AddComponent<RectTransform>();
        return panel;
    }

    private static Button LabelButton(string name, Transform parent, string stringId)
    {
        // The button's text is a child label that takes the given string id.
        Button button = Kit.Button(name, parent);
        Label("Label", button.transform, stringId);
        return button;
    }
}
