// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>An audio source keeps its settings and a play state; no sound is made. While playing,
    /// `time` runs on with the unscaled game clock (times pitch), as audio ignores Time.timeScale; a
    /// clip of known length that does not loop ends by itself, otherwise the source plays until Stop.</summary>
    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private float startStamp;
        private float baseTime;

        public AudioClip clip { get; set; }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        private static float Now
        {
            get { return Time.unscaledTime; }
        }

        private float ClipLength
        {
            get { return clip != null ? clip.length : 0f; }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                Advance();
                if (!playing)
                {
                    return baseTime;
                }
                float t = baseTime + (Now - startStamp) * pitch;
                if (t < 0f)
                {
                    return 0f;
                }
                float length = ClipLength;
                if (loop && length > 0f)
                {
                    t %= length;
                }
                return t;
            }
            set
            {
                baseTime = value < 0f ? 0f : value;
                startStamp = Now;
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing;
            }
        }

        /// <summary>Ends a non-looping clip of known length once its time has run out.</summary>
        private void Advance()
        {
            if (!playing || loop)
            {
                return;
            }
            float length = ClipLength;
            if (length > 0f && baseTime + (Now - startStamp) * pitch >= length)
            {
                playing = false;
                baseTime = 0f;
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            playing = true;
            baseTime = 0f;
            // A delayed start counts from now plus the delay; time reads 0 until then.
            startStamp = Now + (delay > 0f ? delay : 0f);
        }

        public void Stop()
        {
            playing = false;
            baseTime = 0f;
        }
    }
}
