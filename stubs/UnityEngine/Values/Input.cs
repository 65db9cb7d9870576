// Stand-in for Unity's legacy Input and KeyCode: key releases come from the stand-in hooks below, not from a device.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Pause,
        Escape,
        Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Insert, Home, End, PageUp, PageDown,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> releasedThisFrame = new HashSet<KeyCode>();

        static Input()
        {
            EngineHost.AfterUpdate += releasedThisFrame.Clear;
            EngineHost.Resetting += releasedThisFrame.Clear;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return releasedThisFrame.Contains(key);
        }

        // Stand-in hook: the key counts as released until the end of the next frame's updates.
        public static void ReleaseKey(KeyCode key)
        {
            releasedThisFrame.Add(key);
        }
    }
}
