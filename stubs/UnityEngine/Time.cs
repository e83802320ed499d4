// Part of the Unity engine stand-in: the simulated clock. Frames are 1/60 s of unscaled time;
// physics steps are fixedDeltaTime (0.02 s) of scaled time, so timeScale 3 gives three times the
// steps and timeScale 0 none. Inside a physics step, time and deltaTime are the step's.
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, fixedClock, unscaledClock, lastDelta, lastUnscaledDelta;
        static float scale = 1f;
        static bool inFixedStep;

        public static float time { get { return inFixedStep ? fixedClock : frameTime; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : lastDelta; } }
        public static float unscaledDeltaTime { get { return lastUnscaledDelta; } }
        public static float realtimeSinceStartup { get { return unscaledClock; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            frameTime = fixedClock = unscaledClock = lastDelta = lastUnscaledDelta = 0f;
            scale = 1f;
            inFixedStep = false;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }

        internal static void BeginFrame(float unscaled)
        {
            frameCount++;
            lastUnscaledDelta = unscaled;
            unscaledClock += unscaled;
            lastDelta = unscaled * scale;
            frameTime += lastDelta;
        }

        /// <summary>Enters the next physics step due by this frame's time, if any.</summary>
        internal static bool NextFixedStep()
        {
            if (fixedClock + fixedDeltaTime > frameTime + 1e-5f) { inFixedStep = false; return false; }
            fixedClock += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }
    }
}
