// Stand-in for the Unity engine: Time, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static float frameTime;
        private static float frameDeltaTime;
        private static bool inFixedStep;

        public static float time => inFixedStep ? fixedTime : frameTime;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        internal static void ResetClock()
        {
            frameTime = 0f;
            frameDeltaTime = 0f;
            fixedTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }

        internal static void BeginFrame(float delta)
        {
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            frameDeltaTime = delta * timeScale;
            frameTime += frameDeltaTime;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() => inFixedStep = false;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes the message to standard output with Console.WriteLine, whereas Unity's Debug.Log
        /// sends it to the Unity console and log file.
        /// </summary>
        public static void Log(object message) => System.Console.WriteLine(message);
    }
}
