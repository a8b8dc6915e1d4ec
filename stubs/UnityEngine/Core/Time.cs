// Stand-in for UnityEngine.Time (Unity engine): game time advances by the player loop's fixed step per frame.
namespace UnityEngine
{
    public static class Time
    {
        static bool inFixedStep;
        static float frameDeltaTime;

        /// <summary>
        /// Inside a fixed step this stub still returns frame time, unlike Unity, which returns
        /// fixedTime there.
        /// </summary>
        public static float time { get; private set; }
        internal static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; } }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            frameDeltaTime = step * timeScale;
            time += frameDeltaTime;
        }

        internal static void BeginFixedStep() { inFixedStep = true; fixedTime += fixedDeltaTime; }

        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void Reset()
        {
            time = fixedTime = frameDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
