/*
 * Boots the game. Boot resets the engine host, can move the data folders under a given root, seeds
 * Unity's random generator and configures input from Actions and Bindings. It then builds the game
 * data, registers the two scene builders, loads the main menu and starts the loop. Bindings refers
 * to actions by the names Actions declares, so the two lists have to agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rewired;
using UnityEngine;
using GameSceneManager = MelleLio.Engine.Scenes.SceneManager;

// Unity's player: the project's settings (product name, input actions and their default keys), the scenes the code loads by name, and the boot.
public static class GameStart
{
    /// <summary>
    /// ProductName is also used as the subfolder under dataRoot that holds persistent data.
    /// </summary>
    public const string ProductName = "Survival";
    public const string MainMenuScene = "MainMenu";
    public const string GameplayScene = "_Base_Island_Overhauled";

    // dataRoot: where the game's files go (the user's home and the player's data folder); null keeps this machine's.
    public static void Boot(string dataRoot = null)
    {
        // Reset runs before anything below registers, so each Boot's registrations go to a freshly
        // reset host.
        EngineHost.Reset();
        Application.productName = ProductName;
        // With a root, the folder is created first, then HOME points at it and persistent data
        // goes to a subfolder named after the product, for example root/Survival.
        if (dataRoot != null)
        {
            Directory.CreateDirectory(dataRoot);
            Environment.SetEnvironmentVariable("HOME", dataRoot);
            Application.persistentDataPath = Path.Combine(dataRoot, ProductName);
        }
        // The user's Documents folder, where the game keeps its settings and key bindings, exists on a player's machine.
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
        // Unity seeds its random generator at start; a fixed seed makes each run of the start repeatable.
        UnityEngine.Random.InitState(1);
        ReInput.Configure(Actions(), Bindings());
        // GameData.Create and BootData.Create both run before AddStrings, which takes
        // BootData.Localization as its argument, so both sets of data exist at that call.
        GameData.Create();
        BootData.Create();
        GameData.AddStrings(BootData.Localization);
        // Both scene builders are registered before Build runs and before the main menu is
        // requested.
        EngineHost.RegisterScene(MainMenuScene, MainMenu.Build);
        EngineHost.RegisterScene(GameplayScene, Gameplay.Build);
        EngineHost.Build(BootScene.Build);
        GameSceneManager.Instance.LoadScene(GameSceneManager.Instance.SceneMainMenuHandle);
        // Run comes last, after the main menu scene has been requested.
        EngineHost.Run(1f, PlayerConsole.FrameTime);
    }

    private static IEnumerable<InputAction> Actions()
    {
        // Each axis takes an id, a type and a description id; the movement axes also get a
        // description id for their positive and negative side, and movement_y's positive side is
        // forward.
        var actions = new List<InputAction>
        {
            new InputAction("movement_y", InputActionType.Axis, "control_movement", "control_movement_forward", "control_movement_back"),
            new InputAction("movement_x", InputActionType.Axis, "control_movement", "control_movement_right", "control_movement_left"),
            new InputAction("interaction_scroll", InputActionType.Axis, "control_scroll"),
            new InputAction("virtualmouse_horizontal", InputActionType.Axis, "control_mouse_horizontal", null, null, 0, false),
            new InputAction("virtualmouse_vertical", InputActionType.Axis, "control_mouse_vertical", null, null, 0, false),
        };
        // Each button's description id is its name prefixed with control_, so ui_map gets
        // control_ui_map.
        foreach (string name in new[]
        {
            "motion_sprint", "motion_crouch", "interaction_use", "interaction_item_action_1", "interaction_item_action_2",
            "interaction_item_slot_1", "interaction_item_slot_2", "interaction_item_slot_3", "interaction_item_slot_4",
            "interaction_item_slot_next", "interaction_item_slot_prev",
            "ui_menu", "ui_map", "ui_inventory", "ui_journal", "ui_escape", "ui_affhud", "ui_more", "ui_skip", "ui_sort", "ui_submit",
            "ui_tab_next", "ui_tab_prev", "ui_map_pushpin", "ui_context_a", "ui_context_b", "ui_context_x", "ui_context_y",
        })
        {
            actions.Add(new InputAction(name, InputActionType.Button, "control_" + name));
        }
        return actions;
    }

    private static IEnumerable<(string, KeyCode, AxisRange)> Bindings()
    {
        // Each tuple is an action name, a key and an axis side. Axes get one key per side, such as
        // W positive and S negative for movement_y, while buttons use only the positive side.
        // interaction_scroll gets the mouse wheel on both sides.
        return new (string, KeyCode, AxisRange)[]
        {
            ("movement_y", KeyCode.W, AxisRange.Positive), ("movement_y", KeyCode.S, AxisRange.Negative),
            ("movement_x", KeyCode.D, AxisRange.Positive), ("movement_x", KeyCode.A, AxisRange.Negative),
            ("motion_sprint", KeyCode.LeftShift, AxisRange.Positive), ("motion_crouch", KeyCode.LeftControl, AxisRange.Positive),
            ("interaction_use", KeyCode.E, AxisRange.Positive),
            ("interaction_item_action_1", KeyCode.Mouse0, AxisRange.Positive), ("interaction_item_action_2", KeyCode.Mouse1, AxisRange.Positive),
            ("interaction_item_slot_1", KeyCode.Alpha1, AxisRange.Positive), ("interaction_item_slot_2", KeyCode.Alpha2, AxisRange.Positive),
            ("interaction_item_slot_3", KeyCode.Alpha3, AxisRange.Positive), ("interaction_item_slot_4", KeyCode.Alpha4, AxisRange.Positive),
            ("interaction_item_slot_next", KeyCode.X, AxisRange.Positive), ("interaction_item_slot_prev", KeyCode.Z, AxisRange.Positive),
            ("ui_menu", KeyCode.Tab, AxisRange.Positive), ("ui_map", KeyCode.M, AxisRange.Positive),
            ("ui_inventory", KeyCode.I, AxisRange.Positive), ("ui_journal", KeyCode.J, AxisRange.Positive),
            ("ui_escape", KeyCode.Escape, AxisRange.Positive), ("ui_affhud", KeyCode.H, AxisRange.Positive),
            ("ui_more", KeyCode.R, AxisRange.Positive), ("ui_skip", KeyCode.Space, AxisRange.Positive),
            ("ui_sort", KeyCode.T, AxisRange.Positive), ("ui_submit", KeyCode.Return, AxisRange.Positive),
            ("ui_tab_next", KeyCode.E, AxisRange.Positive), ("ui_tab_prev", KeyCode.Q, AxisRange.Positive),
            ("ui_map_pushpin", KeyCode.P, AxisRange.Positive),
            ("interaction_scroll", StandInDevice.MouseWheel, AxisRange.Positive), ("interaction_scroll", StandInDevice.MouseWheel, AxisRange.Negative),
            ("ui_context_a", KeyCode.F, AxisRange.Positive), ("ui_context_b", KeyCode.G, AxisRange.Positive),
            ("ui_context_x", KeyCode.C, AxisRange.Positive), ("ui_context_y", KeyCode.V, AxisRange.Positive),
        };
    }
}
