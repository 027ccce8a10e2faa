// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    // Nothing is drawn; colour and matrix are kept.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    // Immediate-mode GUI: labels are not drawn.
    public static class GUI
    {
        public static void Label(Rect position, string text)
        {
        }
    }
}
