// Stand-in for Unity's Cursor and CursorLockMode: stores visibility and lock state.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        static Cursor()
        {
            EngineHost.Resetting += ResetState;
        }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        private static void ResetState()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }
}
