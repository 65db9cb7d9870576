// Stand-in for Unity's Screen, Resolution and FullScreenMode: a 1920x1080 display whose window size and mode are stored as set.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        private static readonly Resolution[] modes =
        {
            Mode(1280, 720),
            Mode(1366, 768),
            Mode(1600, 900),
            Mode(1920, 1080)
        };

        static Screen()
        {
            ResetState();
            EngineHost.Resetting += ResetState;
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        public static Resolution currentResolution
        {
            get { return modes[modes.Length - 1]; }
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])modes.Clone(); }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        private static void ResetState()
        {
            SetResolution(currentResolution.width, currentResolution.height, FullScreenMode.FullScreenWindow, currentResolution.refreshRate);
        }

        private static Resolution Mode(int width, int height)
        {
            Resolution r = new Resolution();
            r.width = width;
            r.height = height;
            r.refreshRate = 60;
            return r;
        }
    }
}
