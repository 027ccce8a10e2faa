// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static float timeValue;
        internal static float fixedTimeValue;
        internal static bool inFixedStep;
        static float delta;
        static float unscaledDelta;
        static float unscaled;
        static float scale = 1f;
        static float levelLoadTime;
        static int frames;

        internal static void BeginFrame(float dt)
        {
            frames++;
            unscaledDelta = dt;
            unscaled += dt;
            // Unlike Unity, dt is not capped by a maximum delta time, so one long frame passes
            // through whole into deltaTime and time.
            delta = dt * scale;
            timeValue += delta;
        }

        internal static void ResetState()
        {
            timeValue = 0f;
            fixedTimeValue = 0f;
            inFixedStep = false;
            delta = 0f;
            unscaledDelta = 0f;
            unscaled = 0f;
            scale = 1f;
            levelLoadTime = 0f;
            frames = 0;
            fixedDeltaTime = 0.02f;
        }

        internal static void MarkLevelLoad()
        {
            levelLoadTime = timeValue;
        }

        public static float time
        {
            get { return inFixedStep ? fixedTimeValue : timeValue; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : delta; }
        }

        public static float unscaledTime
        {
            get { return unscaled; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return frames; }
        }

        // The stand-in's clock is the player loop's: real time since start = unscaled time of the frames run.
        public static float realtimeSinceStartup
        {
            get { return unscaled; }
        }

        public static float timeSinceLevelLoad
        {
            get { return timeValue - levelLoadTime; }
        }
    }
}
