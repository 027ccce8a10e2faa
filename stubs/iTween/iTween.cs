// Stand-in for iTween (iTween), written for this game's calls.
using UnityEngine;

/// <summary>iTween's static helpers as the game calls them.</summary>
public class iTween : MonoBehaviour
{
    private const int k_StepsPerNode = 20;

    /// <summary>Draws a smooth curve through the points with gizmo lines (Catmull-Rom; drawing does nothing on the stand-in engine).</summary>
    public static void DrawPath(Vector3[] path, Color color)
    {
        if (path == null || path.Length < 2)
        {
            return;
        }
        Color previousColor = Gizmos.color;
        Gizmos.color = color;
        int steps = path.Length * k_StepsPerNode;
        Vector3 previous = PointOnPath(path, 0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 next = PointOnPath(path, i / (float)steps);
            Gizmos.DrawLine(previous, next);
            previous = next;
        }
        Gizmos.color = previousColor;
    }

    // The point at fraction t (0..1) along a Catmull-Rom spline through all points; the end
    // segments use mirrored control points so the curve starts and ends on the first and last point.
    internal static Vector3 PointOnPath(Vector3[] path, float t)
    {
        int segments = path.Length - 1;
        float scaled = Mathf.Clamp01(t) * segments;
        int index = Mathf.Min(Mathf.FloorToInt(scaled), segments - 1);
        float u = scaled - index;
        Vector3 p1 = path[index];
        Vector3 p2 = path[index + 1];
        Vector3 p0 = index > 0 ? path[index - 1] : p1 + (p1 - p2);
        Vector3 p3 = index + 2 < path.Length ? path[index + 2] : p2 + (p2 - p1);
        float u2 = u * u;
        float u3 = u2 * u;
        return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
    }
}
