// Stand-in for the Unity engine (UnityEngine): Time, driven by Engine's simulated clock.
namespace UnityEngine
{
    public static class Time
    {
        static double t, ut;
        static float dt = 1f / 60, udt = 1f / 60, scale = 1;
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
        public static float deltaTime => dt;
        public static float unscaledDeltaTime => udt;
        public static float time => (float)t;
        /// <summary>
        /// Counts simulated unscaled steps; Unity's realtimeSinceStartup reads the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)ut;
        public static int frameCount => Engine.FrameCount;
        internal static double Scaled => t;
        internal static double Unscaled => ut;
        internal static void Advance(float step) { udt = step; dt = step * scale; ut += udt; t += dt; }
        internal static void Reset() { t = ut = 0; scale = 1; udt = Engine.Step; dt = Engine.Step; }
    }
}
