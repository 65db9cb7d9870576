// Stand-in for Unity's QualitySettings: stores the values set; nothing is rendered.
namespace UnityEngine
{
    public static class QualitySettings
    {
        static QualitySettings()
        {
            ResetState();
            EngineHost.Resetting += ResetState;
        }

        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; }
        public static int maximumLODLevel { get; set; }
        public static int masterTextureLimit { get; set; }

        /// <summary>
        /// These are fixed values here; Unity takes them from the active quality level.
        /// </summary>
        private static void ResetState()
        {
            vSyncCount = 1;
            lodBias = 1f;
            maximumLODLevel = 0;
            masterTextureLimit = 0;
        }
    }
}
