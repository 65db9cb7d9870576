// Stand-in for Rewired's ReInput: the action table, the player and the stand-in keyboard and mouse, set up by the stand-in-only Configure and updated once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        private const string DefaultMapCategory = "Default";
        private static readonly List<KeyCode> pressedKeys = new List<KeyCode>();
        private static int lastTickFrame = -1;

        /// <summary>
        /// A static constructor runs on the first use of any member, so Tick and Reset are hooked
        /// to EngineHost only once something first touches ReInput.
        /// </summary>
        static ReInput()
        {
            EngineHost.BeforeUpdate += Tick;
            EngineHost.Resetting += Reset;
        }

        public static bool isReady { get; private set; }
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();

        // Stand-in only: the project's Rewired setup. Bindings with a KeyCode.Mouse* key go to the mouse map, the others to the keyboard map.
        // It stays across EngineHost.Reset, which gives the player fresh default maps and releases everything.
        public static void Configure(IEnumerable<InputAction> actions, IEnumerable<(string action, KeyCode key, AxisRange range)> bindings)
        {
            mapping.Set(actions, bindings);
            isReady = true;
            Reset();
        }

        internal static Player Player
        {
            get
            {
                if (!isReady)
                {
                    throw new InvalidOperationException("ReInput.Configure has not been called.");
                }
                return players.player;
            }
        }

        internal static void PressKey(KeyCode key)
        {
            pressedKeys.Add(key);
        }

        /// <summary>
        /// Rewired reads the hardware itself; here input comes only from keys and wheel turns
        /// queued through StandInDevice, read at most once a frame and not before Configure.
        /// </summary>
        internal static void Tick()
        {
            if (!isReady || lastTickFrame == Time.frameCount)
            {
                return;
            }
            lastTickFrame = Time.frameCount;
            Player player = players.player;
            InputMapper.Tick(Time.unscaledDeltaTime);
            foreach (KeyCode key in pressedKeys)
            {
                ControllerType type = Controller.TypeOfKey(key);
                player.controllers.lastActive = controllers.Get(type, 0);
                if (InputMapper.Poll(key))
                {
                    continue;
                }
                foreach (ActionElementMap elementMap in player.controllers.maps.All.Where(x => x.enabled && x.controllerType == type).SelectMany(x => x.AllElementMaps))
                {
                    if (elementMap.keyCode == key)
                    {
                        player.Tap(elementMap.actionId, elementMap.axisContribution == AxisRange.Negative ? -1f : 1f);
                    }
                }
            }
            pressedKeys.Clear();
            // The wheel turned this frame: its up or down element (by the turn's sign) gives the turn to its action.
            if (controllers.Mouse.wheelDelta != 0f)
            {
                player.controllers.lastActive = controllers.Mouse;
                foreach (ActionElementMap elementMap in player.controllers.maps.All.Where(x => x.enabled && x.controllerType == ControllerType.Mouse).SelectMany(x => x.AllElementMaps))
                {
                    // Only bindings whose range matches the turn's sign fire, and they get the raw
                    // turn: a turn of -2 taps Negative wheel bindings with -2 and skips Positive
                    // ones.
                    if (elementMap.keyCode == StandInDevice.MouseWheel && (elementMap.axisContribution == AxisRange.Negative) == (controllers.Mouse.wheelDelta < 0f))
                    {
                        player.Tap(elementMap.actionId, controllers.Mouse.wheelDelta);
                    }
                }
                controllers.Mouse.wheelDelta = 0f;
            }
            player.Tick();
        }

        private static void Reset()
        {
            pressedKeys.Clear();
            lastTickFrame = -1;
            controllers.Reset();
            InputMapper.Reset();
            players.player = null;
            // Before Configure no player is built, so Player throws and GetPlayer gives null.
            if (!isReady)
            {
                return;
            }
            Player player = new Player(0, "Player");
            foreach (ControllerType type in new[] { ControllerType.Keyboard, ControllerType.Mouse })
            {
                ControllerMap map = new ControllerMap(type, 0, 0, DefaultMapCategory, 0);
                mapping.FillDefaults(map);
                player.controllers.maps.Add(map);
            }
            players.player = player;
        }

        public class PlayerHelper
        {
            internal Player player;

            public Player GetPlayer(string name)
            {
                // Only one player, named "Player", exists here, where Rewired can hold several;
                // any other name gives null.
                return player != null && player.name == name ? player : null;
            }
        }

        public class MappingHelper
        {
            private readonly List<InputAction> actions = new List<InputAction>();
            private readonly List<(int actionId, KeyCode key, AxisRange range)> defaults = new List<(int, KeyCode, AxisRange)>();

            public IEnumerable<InputAction> ActionsInCategory(int categoryId)
            {
                return actions.Where(x => x.categoryId == categoryId).ToList();
            }

            internal InputAction GetAction(string name)
            {
                return actions.Find(x => x.name == name);
            }

            internal InputAction GetAction(int id)
            {
                return actions.Find(x => x.id == id);
            }

            internal void Set(IEnumerable<InputAction> newActions, IEnumerable<(string action, KeyCode key, AxisRange range)> bindings)
            {
                actions.Clear();
                defaults.Clear();
                foreach (InputAction action in newActions)
                {
                    action.id = actions.Count;
                    actions.Add(action);
                }
                foreach ((string action, KeyCode key, AxisRange range) binding in bindings)
                {
                    InputAction action = GetAction(binding.action);
                    if (action == null)
                    {
                        throw new ArgumentException("Binding for an unknown action: " + binding.action);
                    }
                    defaults.Add((action.id, binding.key, binding.range));
                }
            }

            internal void FillDefaults(ControllerMap map)
            {
                map.Clear();
                if (map.categoryName != DefaultMapCategory)
                {
                    return;
                }
                foreach ((int actionId, KeyCode key, AxisRange range) binding in defaults)
                {
                    if (Controller.TypeOfKey(binding.key) == map.controllerType)
                    {
                        map.Add(binding.actionId, binding.key, binding.range);
                    }
                }
            }
        }

        public class ControllerHelper
        {
            internal Controller Keyboard { get; private set; }
            public Mouse Mouse { get; private set; }

            internal ControllerHelper()
            {
                Reset();
            }

            internal Controller Get(ControllerType type, int id)
            {
                if (type == ControllerType.Keyboard && id == Keyboard.id)
                {
                    return Keyboard;
                }
                if (type == ControllerType.Mouse && id == Mouse.id)
                {
                    return Mouse;
                }
                return null;
            }

            internal void Reset()
            {
                Keyboard = new Controller(ControllerType.Keyboard, 0);
                Mouse = new Mouse(0);
            }
        }
    }
}
