// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>A particle system as a value holder with a play state. Nothing is simulated or drawn:
    /// particles exist only through Emit and never age. Play/Stop/Pause/Clear act on the child systems
    /// too unless withChildren is false. Before the first Play/Stop a system counts as playing when it
    /// plays on awake. The modules are structs that read and write this system's values.</summary>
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

        // Main module values.
        internal float mainDuration = 5f;
        internal bool mainLoop = true;
        internal MinMaxCurve mainStartDelay = 0f;
        internal MinMaxCurve mainStartLifetime = 5f;
        internal MinMaxCurve mainStartSpeed = 5f;
        internal MinMaxCurve mainStartSize = 1f;
        internal MinMaxGradient mainStartColor = Color.white;
        internal float mainSimulationSpeed = 1f;
        internal bool mainPlayOnAwake = true;

        // Emission module values.
        internal bool emissionEnabled = true;
        internal MinMaxCurve emissionRateOverTime = 10f;

        // Shape module values.
        internal bool shapeEnabled = true;
        internal ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        internal float shapeRadius = 1f;
        internal float shapeAngle = 25f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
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

        public bool isEmitting
        {
            get { return isPlaying && emitting; }
        }

        public bool isStopped
        {
            get { return !isPlaying && state != State.Paused; }
        }

        public bool isPaused
        {
            get { return state == State.Paused; }
        }

        public int particleCount
        {
            get { return aliveCount; }
        }

        /// <summary>Playback position in seconds; it moves only through Simulate here.</summary>
        public float time { get; set; }

        public float duration
        {
            get { return mainDuration; }
        }

        // The pre-5.5 properties, kept as the game still sets them.
        public float startDelay
        {
            get { return mainStartDelay.constant; }
            set { mainStartDelay = value; }
        }

        public float startLifetime
        {
            get { return mainStartLifetime.constant; }
            set { mainStartLifetime = value; }
        }

        public float startSpeed
        {
            get { return mainStartSpeed.constant; }
            set { mainStartSpeed = value; }
        }

        public float startSize
        {
            get { return mainStartSize.constant; }
            set { mainStartSize = value; }
        }

        public Color startColor
        {
            get { return mainStartColor.color; }
            set { mainStartColor = value; }
        }

        public float emissionRate
        {
            get { return emissionRateOverTime.constant; }
            set { emissionRateOverTime = value; }
        }

        public bool loop
        {
            get { return mainLoop; }
            set { mainLoop = value; }
        }

        public float playbackSpeed
        {
            get { return mainSimulationSpeed; }
            set { mainSimulationSpeed = value; }
        }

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

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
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

        public void Pause()
        {
            Pause(true);
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.state = State.Paused;
            }
        }

        public void Clear()
        {
            Clear(true);
        }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.aliveCount = 0;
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

        /// <summary>Moves the playback position by t seconds (from 0 when restart) and leaves the
        /// systems paused, as Unity does. Nothing is simulated.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.time = restart ? t : ps.time + t;
                if (!ps.mainLoop && ps.time > ps.mainDuration)
                {
                    ps.time = ps.mainDuration;
                }
                ps.state = State.Paused;
            }
        }

        public void Simulate(float t, bool withChildren)
        {
            Simulate(t, withChildren, true);
        }

        public void Simulate(float t)
        {
            Simulate(t, true, true);
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem system)
            {
                ps = system;
            }

            public float duration
            {
                get { return ps.mainDuration; }
                set { ps.mainDuration = value; }
            }

            public bool loop
            {
                get { return ps.mainLoop; }
                set { ps.mainLoop = value; }
            }

            public MinMaxCurve startDelay
            {
                get { return ps.mainStartDelay; }
                set { ps.mainStartDelay = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return ps.mainStartLifetime; }
                set { ps.mainStartLifetime = value; }
            }

            public MinMaxCurve startSpeed
            {
                get { return ps.mainStartSpeed; }
                set { ps.mainStartSpeed = value; }
            }

            public MinMaxCurve startSize
            {
                get { return ps.mainStartSize; }
                set { ps.mainStartSize = value; }
            }

            public MinMaxGradient startColor
            {
                get { return ps.mainStartColor; }
                set { ps.mainStartColor = value; }
            }

            public float simulationSpeed
            {
                get { return ps.mainSimulationSpeed; }
                set { ps.mainSimulationSpeed = value; }
            }

            public bool playOnAwake
            {
                get { return ps.mainPlayOnAwake; }
                set { ps.mainPlayOnAwake = value; }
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

            public MinMaxCurve rateOverTime
            {
                get { return ps.emissionRateOverTime; }
                set { ps.emissionRateOverTime = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return ps.emissionRateOverTime.constant; }
                set
                {
                    MinMaxCurve c = ps.emissionRateOverTime;
                    c.constant = value;
                    ps.emissionRateOverTime = c;
                }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem ps;

            internal ShapeModule(ParticleSystem system)
            {
                ps = system;
            }

            public bool enabled
            {
                get { return ps.shapeEnabled; }
                set { ps.shapeEnabled = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return ps.shapeType; }
                set { ps.shapeType = value; }
            }

            public float radius
            {
                get { return ps.shapeRadius; }
                set { ps.shapeRadius = value; }
            }

            public float angle
            {
                get { return ps.shapeAngle; }
                set { ps.shapeAngle = value; }
            }
        }

        /// <summary>A value given as one constant or as two constants to pick between.</summary>
        public struct MinMaxCurve
        {
            private ParticleSystemCurveMode curveMode;
            private float min;
            private float max;

            public MinMaxCurve(float constant)
            {
                curveMode = ParticleSystemCurveMode.Constant;
                min = 0f;
                max = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                curveMode = ParticleSystemCurveMode.TwoConstants;
                this.min = min;
                this.max = max;
            }

            public ParticleSystemCurveMode mode
            {
                get { return curveMode; }
                set { curveMode = value; }
            }

            public float constant
            {
                get { return max; }
                set { max = value; }
            }

            public float constantMin
            {
                get { return min; }
                set { min = value; }
            }

            public float constantMax
            {
                get { return max; }
                set { max = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>A colour given as one colour or as two colours to pick between.</summary>
        public struct MinMaxGradient
        {
            private ParticleSystemGradientMode gradientMode;
            private Color min;
            private Color max;

            public MinMaxGradient(Color color)
            {
                gradientMode = ParticleSystemGradientMode.Color;
                min = default(Color);
                max = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                gradientMode = ParticleSystemGradientMode.TwoColors;
                this.min = min;
                this.max = max;
            }

            public ParticleSystemGradientMode mode
            {
                get { return gradientMode; }
                set { gradientMode = value; }
            }

            public Color color
            {
                get { return max; }
                set { max = value; }
            }

            public Color colorMin
            {
                get { return min; }
                set { min = value; }
            }

            public Color colorMax
            {
                get { return max; }
                set { max = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        Circle = 10,
        Edge = 12
    }
}
