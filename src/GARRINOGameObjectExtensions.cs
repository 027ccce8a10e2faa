using UnityEngine;

/// <summary>
/// Extension methods on engine objects used across the game.
/// </summary>
public static class GARRINOGameObjectExtensions
{
    #region COMPONENTS

    /// <summary>
    /// The component of type T on the same GameObject, added when there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T result = component.GetComponent<T>();
        if (result == null)
        {
            result = component.gameObject.AddComponent<T>();
        }
        return result;
    }

    #endregion

    #region TRANSFORMS

    /// <summary>
    /// Searches the hierarchy under parent (each level's children before their subtrees) for a child called name and writes
    /// it to result. result is left as it was when no child has that name.
    /// </summary>
    public static void FindChildRecursive(this Transform parent, string name, ref Transform result)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                result = child;
                return;
            }
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform found = null;
            FindChildRecursive(parent.GetChild(i), name, ref found);
            if (found != null)
            {
                result = found;
                return;
            }
        }
    }

    #endregion

    #region PARTICLES

    /// <summary>
    /// withChildren also sets the child systems, as ParticleSystem.Play and Stop do.
    /// </summary>
    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled, bool withChildren = true)
    {
        foreach (ParticleSystem system in withChildren ? particleSystem.GetComponentsInChildren<ParticleSystem>(true) : new[] { particleSystem })
        {
            ParticleSystem.EmissionModule emission = system.emission;
            emission.enabled = enabled;
        }
    }

    public static bool IsEmissionEnabled(this ParticleSystem particleSystem)
    {
        return particleSystem.emission.enabled;
    }

    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        return particleSystem.emission.rateOverTimeMultiplier;
    }

    public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
    {
        ParticleSystem.EmissionModule emission = particleSystem.emission;
        emission.rateOverTimeMultiplier = rate;
    }

    #endregion

    #region RENDERERS

    /// <summary>
    /// True when the renderer's bounds overlap the camera's view in front of it.
    /// </summary>
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        Bounds bounds = renderer.bounds;
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        bool inFront = false;
        for (int i = 0; i < 8; i++)
        {
            Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            Vector3 viewport = camera.WorldToViewportPoint(corner);
            if (viewport.z <= 0f)
            {
                continue;
            }
            inFront = true;
            minX = Mathf.Min(minX, viewport.x);
            maxX = Mathf.Max(maxX, viewport.x);
            minY = Mathf.Min(minY, viewport.y);
            maxY = Mathf.Max(maxY, viewport.y);
        }
        return inFront && maxX >= 0f && minX <= 1f && maxY >= 0f && minY <= 1f;
    }

    #endregion
}
