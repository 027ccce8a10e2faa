/*
 * Holds a named path of node offsets for a Yamiko path sequence. Enabled instances register in a
 * static table keyed by lower-cased pathName, so GetPath(string) can find them by name. Nodes are
 * stored relative to the object's position and turned into world points on request. TriggerPath
 * gives this component to the Yamiko found through GameManager.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// This thingymabid is constructed and pushed to the player's "Yamiko.cs"
// to do a cutscene type thing. Spirit path stuff.
public class SpiritPath : MonoBehaviour {

    // Public variables
    public Vector3 endRotation = Vector3.zero;
    public float pathDuration = 4f;
    public Yamiko.YAMIKO_STATE endState = Yamiko.YAMIKO_STATE.SPIRIT;
    public Yamiko.YAMIKO_POSE bodyPose;

    public Transform original;

    // These are updated when drawn in Gizmos
    public string pathName = string.Empty;
    public Color pathColor = Color.cyan;

    // Foldouts
    public DG.Tweening.PathType pathType = PathType.CatmullRom; // Catmull-Rom, CubicBezier
    public DG.Tweening.Ease easeType = DG.Tweening.Ease.InSine;

    public int nodeCount = 2;
    public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

    public bool initialized = false;
    public string initialName = string.Empty;

    /// <summary>
    /// Shared by every instance. A name is added only if it is not already present, so when two
    /// enabled paths share a name, the first one registered keeps it.
    /// </summary>
    public static Dictionary<string, SpiritPath> paths = new Dictionary<string, SpiritPath>();
    void OnEnable()
    {
        // The static GetPath reads positions from this stored transform.
        original = base.transform;

        string name = pathName.ToLower();
        // Lower-casing makes lookups case-insensitive, so "Path_A" and "path_a" refer to the same
        // entry.
        if (!paths.ContainsKey(name))
            paths.Add(name, this);
    }

    void OnDisable()
    {
        string name = pathName.ToLower();
        if (paths.ContainsKey(name))
            paths.Remove(name);
    }

    void OnDestroy()
    {
        string name = pathName.ToLower();
        if (paths.ContainsKey(name))
            paths.Remove(name);
    }

    // This draws a path of nodes
    void OnDrawGizmosSelected()
    {
        // Only run if enabled
        if (base.enabled && nodes.Count > 0)
        {
            // Copy the nodes because nodes are used
            Vector3[] pathNodes = nodes.ToArray();
            for (int i = 0; i < pathNodes.Length; i++)
            {
                // Add we add the position 1 sqaure above because it's ugly otherwise
                pathNodes[i] += base.transform.position + new Vector3(0, 1, 0);
            }

            iTween.DrawPath(pathNodes, pathColor);
        }
    }

    public Vector3[] GetPath()
    {
        Vector3[] pathNodes = nodes.ToArray();
        for (int i = 0; i < pathNodes.Length; i++)
        {
            // A node at (2,0,0) on an object at (10,0,5) gives the world point (12,0,5).
            pathNodes[i] += base.transform.position;
        }

        return pathNodes;
    }

    /// <summary>
    /// Gives an empty array when the stored path is destroyed, has no nodes, or has no stored
    /// transform, and null when no path has that name, so callers must handle both cases.
    /// </summary>
    public static Vector3[] GetPath(string requestedName)
    {
        requestedName = requestedName.ToLower();
        if (paths.ContainsKey(requestedName))
        {
            SpiritPath path = paths[requestedName];

            if (path == null)
                return new Vector3[] { };

            if (path.nodes == null || path.nodes.Count == 0)
                return new Vector3[] { };

            Vector3[] nodes = path.nodes.ToArray();
            for (int i = 0; i < nodes.Length; i++)
            {
                Transform transform = path.original;
                if (transform == null) return new Vector3[] { };

                nodes[i] += transform.position;
            }

            return nodes;
        }
        else
            Debug.Log("No path with that name exists! Are you sure you wrote it correctly?");

        return null;
    }

    public void TriggerPath()
    {
        // If GameManager has no Yamiko, the call returns and nothing happens.
        GameObject yamikoObject = MonoSingleton<GameManager>.instance.GetYamiko();
        if (yamikoObject == null) return;

        Yamiko yamiko = yamikoObject.GetComponent<Yamiko>();
        yamiko.StartPath(this);
    }
}
