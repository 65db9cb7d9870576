// Stand-in only (not a Rewired API): the player's hands on the keyboard and mouse, for the start's and tests' typed commands.
using System;
using UnityEngine;

namespace Rewired
{
    public static class StandInDevice
    {
        // The mouse wheel, bound as a key code that no key has (up: the positive range, down: the negative).
        public const KeyCode MouseWheel = (KeyCode)1000;

        public static void Hold(string actionName)
        {
            ReInput.Player.Hold(Action(actionName).id, true);
        }

        public static void Release(string actionName)
        {
            ReInput.Player.Hold(Action(actionName).id, false);
        }

        public static void Tap(string actionName)
        {
            ReInput.Player.Tap(Action(actionName).id, 1f);
        }

        public static void SetAxis(string actionName, float value)
        {
            ReInput.Player.SetAxis(Action(actionName).id, value);
        }

        public static void PressKey(KeyCode key)
        {
            ReInput.Player.controllers.lastActive = ReInput.controllers.Get(Controller.TypeOfKey(key), 0);
            ReInput.PressKey(key);
        }

        public static void TurnWheel(float delta)
        {
            ReInput.controllers.Mouse.wheelDelta += delta;
        }

        public static void MoveMouse(Vector2 screenPosition)
        {
            ReInput.Player.controllers.lastActive = ReInput.controllers.Mouse;
            ReInput.controllers.Mouse.screenPosition = screenPosition;
        }

        private static InputAction Action(string actionName)
        {
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null)
            {
                throw new ArgumentException("No Rewired action named " + actionName);
            }
            return action;
        }
    }
}
