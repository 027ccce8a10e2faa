// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>A movie texture. Play/Pause/Stop set the play state; nothing is decoded, so no frame
    /// advances by itself and the state changes only through these calls.</summary>
    public sealed class MovieTexture : Texture
    {
        private bool playing;

        public MovieTexture()
        {
            name = string.Empty;
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
