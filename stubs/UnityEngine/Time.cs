// Stand-in for Unity's Time: the engine stand-in's frame loop advances it by a fixed frame step.
namespace UnityEngine
{
    /// <summary>
    /// BeginFrame advances the frame clocks, and between BeginFixed and EndFixed, time and
    /// deltaTime report the fixed clock and step.
    /// </summary>
    public static class Time
    {
        static float frameTime;
        static float frameDelta;
        static float fixedTimeNow;
        static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        internal static float realtimeSinceStartup { get; private set; }
        internal static float timeSinceLevelLoad { get; private set; }
        internal static int frameCount { get; private set; }

        public static float time
        {
            get { return inFixedStep ? fixedTimeNow : frameTime; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        internal static float fixedTime
        {
            get { return fixedTimeNow; }
        }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Unlike Unity, where this is wall-clock time, the stub adds only the given step, so
            // it matches unscaledTime.
            realtimeSinceStartup += step;
            frameDelta = step * timeScale;
            frameTime += frameDelta;
            timeSinceLevelLoad += frameDelta;
        }

        internal static void BeginFixed()
        {
            inFixedStep = true;
            fixedTimeNow += fixedDeltaTime;
        }

        internal static void EndFixed()
        {
            inFixedStep = false;
        }

        internal static void OnSceneLoaded()
        {
            timeSinceLevelLoad = 0f;
        }

        internal static void Reset()
        {
            frameTime = frameDelta = fixedTimeNow = 0f;
            unscaledDeltaTime = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
