// Stand-in for Unity's Screen, Resolution and FullScreenMode: a 1920x1080 display whose window size and mode are stored as set and kept in PlayerPrefs between starts, as Unity's player keeps them.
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

        private const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";

        public static int width
        {
            get { return Kept(WidthKey, currentResolution.width); }
        }

        public static int height
        {
            get { return Kept(HeightKey, currentResolution.height); }
        }

        public static FullScreenMode fullScreenMode
        {
            get { return (FullScreenMode)Kept(ModeKey, (int)FullScreenMode.FullScreenWindow); }
            set { SetResolution(width, height, value, currentResolution.refreshRate); }
        }

        public static Resolution currentResolution
        {
            get { return modes[modes.Length - 1]; }
        }

        public static Resolution[] resolutions
        {
            get { return (Resolution[])modes.Clone(); }
        }

        /// <summary>
        /// Ignores preferredRefreshRate and stores the values at once, so width, height and
        /// fullScreenMode read back the new ones immediately, where Unity applies a switch only
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            PlayerPrefs.SetInt(ModeKey, (int)fullscreenMode);
        }

        // What the player keeps in PlayerPrefs, which a new start reads anew (none kept: 1920x1080 borderless).
        private static int Kept(string key, int fallback)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : fallback;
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
