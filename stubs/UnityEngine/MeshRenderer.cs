// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Draws the MeshFilter's mesh (here: nothing is drawn).</summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Holds the mesh a MeshRenderer draws. `mesh` makes this filter's own copy once.</summary>
    public sealed class MeshFilter : Component
    {
        private Mesh shared;
        private bool owned;

        public Mesh sharedMesh
        {
            get { return shared; }
            set
            {
                shared = value;
                owned = false;
            }
        }
    }
}
