// Stand-in for the Unity engine (UnityEngine.SceneManagement), written for this game's calls.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        public string name
        {
            get
            {
                SceneManager.SceneInfo info = SceneManager.Info(handle);
                return info == null ? null : info.name;
            }
        }

        public int buildIndex
        {
            get
            {
                SceneManager.SceneInfo info = SceneManager.Info(handle);
                return info == null ? -1 : info.buildIndex;
            }
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }
}
