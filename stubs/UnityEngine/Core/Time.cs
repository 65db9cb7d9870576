// Stand-in for Unity's Time: advanced by EngineHost.Step; deltaTime reads fixedDeltaTime inside fixed steps.
namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Time. BeginFrame advances it once per frame and NextFixedStep advances it
    /// once per fixed step.
    /// </summary>
    public static class Time
    {
        private static double scaledTime;
        private static double fixedTimeValue;
        private static double unscaledTimeValue;
        private static float scaledDelta;
        private static float unscaledDelta;
        private static float scale = 1f;
        private static float fixedDelta = 0.02f;
        private static int frames;
        internal static bool inFixedStep;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : scaledDelta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float time
        {
            get { return (float)preciseTime; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        public static float realtimeSinceStartup
        {
            // Returns accumulated simulated frame time, unlike Unity, where it reads the real
            // clock.
            get { return (float)unscaledTimeValue; }
        }

        public static int frameCount
        {
            get { return frames; }
        }

        public static float timeScale
        {
            get { return scale; }
            set
            {
                // Only negative values are rejected here, while Unity also rejects values above
                // 100.
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100.");
                    return;
                }
                scale = value;
            }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value > 0.0001f ? value : 0.0001f; }
        }

        internal static double preciseTime
        {
            get { return inFixedStep ? fixedTimeValue : scaledTime; }
        }

        internal static double preciseRealtime
        {
            get { return unscaledTimeValue; }
        }

        internal static void BeginFrame(float dt)
        {
            frames++;
            unscaledDelta = dt;
            unscaledTimeValue += dt;
            scaledDelta = dt * scale;
            scaledTime += scaledDelta;
        }

        internal static bool NextFixedStep()
        {
            if (fixedTimeValue + fixedDelta > scaledTime + 1e-7)
            {
                return false;
            }
            fixedTimeValue += fixedDelta;
            return true;
        }

        internal static void ResetState()
        {
            scaledTime = 0;
            fixedTimeValue = 0;
            unscaledTimeValue = 0;
            scaledDelta = 0f;
            unscaledDelta = 0f;
            scale = 1f;
            fixedDelta = 0.02f;
            frames = 0;
            inFixedStep = false;
        }
    }
}
