// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>A particle system as a value holder with a play state. Nothing is simulated or drawn:
    /// particles exist only through Emit and never age. Play/Stop/Pause/Clear act on the child systems
    /// too unless withChildren is false. Before the first Play/Stop a system counts as playing when it
    /// plays on awake. The emission module reads and writes this system's values.</summary>
    public sealed class ParticleSystem : Component
    {
        private enum State
        {
            Untouched,
            Playing,
            Paused,
            Stopped
        }

        private State state = State.Untouched;
        private bool emitting = true;
        private int aliveCount;

        private float mainDuration = 5f;
        private bool mainPlayOnAwake = true;

        // Emission module values.
        internal bool emissionEnabled = true;
        internal float emissionRateOverTime = 10f;

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            get
            {
                if (!gameObject.activeInHierarchy)
                {
                    return false;
                }
                return state == State.Playing || (state == State.Untouched && mainPlayOnAwake);
            }
        }

        /// <summary>Playback position in seconds, kept as set.</summary>
        public float time { get; set; }

        public float duration
        {
            get { return mainDuration; }
        }

        // The pre-5.5 properties, kept as the game still sets them.
        public float startDelay { get; set; }

        public float startLifetime { get; set; } = 5f;

        public Color startColor { get; set; } = Color.white;

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (ps.state != State.Paused && !ps.isPlaying)
                {
                    ps.time = 0f;
                }
                ps.state = State.Playing;
                ps.emitting = true;
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.state = State.Stopped;
                ps.emitting = false;
                ps.time = 0f;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.aliveCount = 0;
                }
            }
        }

        /// <summary>Adds count particles at once.</summary>
        public void Emit(int count)
        {
            if (count > 0)
            {
                aliveCount += count;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem system)
            {
                ps = system;
            }

            public bool enabled
            {
                get { return ps.emissionEnabled; }
                set { ps.emissionEnabled = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return ps.emissionRateOverTime; }
                set { ps.emissionRateOverTime = value; }
            }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
