// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    // Legacy animation component: keeps which clip was played last.
    public class Animation : Behaviour
    {
        internal string playing;

        public bool Play(string animation)
        {
            playing = animation;
            return true;
        }
    }
}
