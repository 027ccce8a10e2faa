using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;

/// <summary>
/// Small helpers shared by the whole game: geometry tests, ray and sphere casts between points,
/// layer masks, scene names, button holding and debug drawing.
/// </summary>
public static class GARRINO
{
    #region CLASSES

    /// <summary>
    /// A position and a rotation, kept as data (kill placements, effect offsets).
    /// </summary>
    [Serializable]
    public class CustomTransform
    {
        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
    }

    #endregion

    #region LAYERS

    // Level geometry: everything that blocks movement, navigation and sight.
    private static readonly string[] geometryLayers = { "Default", "_col_physical", "_col_physical_anticasting", "_col_physical_casting", "_col_physical_noclimb" };
    private const string enemiesLayer = "_col_enemies";
    private const string playerLayer = "_col_player";

    /// <summary>
    /// The layer mask for each kind of cast.
    /// </summary>
    public static int GetCollisionLayerMask(Constants.COL_LAYER_MASKS type)
    {
        int geometry = LayerMask.GetMask(geometryLayers);
        switch (type)
        {
            case Constants.COL_LAYER_MASKS.NAVIGATION:
            case Constants.COL_LAYER_MASKS.AI_VISION:
            case Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT_NO_ENEMIES:
                return geometry;
            case Constants.COL_LAYER_MASKS.ARAGAMI_MOVEMENT:
            case Constants.COL_LAYER_MASKS.MARK_ENEMY:
                return geometry | LayerMask.GetMask(enemiesLayer);
            case Constants.COL_LAYER_MASKS.ENEMIES:
                return LayerMask.GetMask(enemiesLayer);
            case Constants.COL_LAYER_MASKS.LIGHT_ATTACKS:
                return geometry | LayerMask.GetMask(playerLayer);
        }
        return geometry;
    }

    #endregion

    #region DEBUG

    /// <summary>
    /// True in development builds.
    /// </summary>
    public static bool IsDebug()
    {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
        return true;
#else
        return false;
#endif
    }

    /// <summary>
    /// Draws a small cross at pos.
    /// </summary>
    public static void DebugPos(this Vector3 pos, Color color)
    {
        const float size = 0.1f;
        Debug.DrawLine(pos - Vector3.up * size, pos + Vector3.up * size, color);
        Debug.DrawLine(pos - Vector3.right * size, pos + Vector3.right * size, color);
        Debug.DrawLine(pos - Vector3.forward * size, pos + Vector3.forward * size, color);
    }

    #endregion

    #region GEOMETRY

    public static bool CloserThanDistance(Vector3 a, Vector3 b, float distance)
    {
        return (a - b).sqrMagnitude < distance * distance;
    }

    /// <summary>
    /// As CloserThanDistance, on the XZ plane.
    /// </summary>
    public static bool CloserThanDistance2D(Vector3 a, Vector3 b, float distance)
    {
        a.y = 0f;
        b.y = 0f;
        return (a - b).sqrMagnitude < distance * distance;
    }

    /// <summary>
    /// Rotates v by angle degrees around axis.
    /// </summary>
    public static void RotateVector(ref Vector3 v, float angle, Vector3 axis)
    {
        v = Quaternion.AngleAxis(angle, axis) * v;
    }

    /// <summary>
    /// Signed angle from dirA to dirB around axis, both projected on the plane normal to axis.
    /// </summary>
    public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
    {
        dirA = Vector3.ProjectOnPlane(dirA, axis);
        dirB = Vector3.ProjectOnPlane(dirB, axis);
        return Vector3.SignedAngle(dirA, dirB, axis);
    }

    /// <summary>
    /// Angle between the camera's forward and the direction to the target.
    /// </summary>
    public static float AngleCameraToTarget(Transform cam, Transform target)
    {
        return Vector3.Angle(cam.forward, target.position - cam.position);
    }

    public static void ProjectPointToPlane(Vector3 point, Plane plane, ref Vector3 projection)
    {
        float distance = 0f;
        ProjectPointToPlane(point, plane, ref projection, ref distance);
    }

    /// <summary>
    /// projection is the point moved onto the plane; distance is its signed distance to it.
    /// </summary>
    public static void ProjectPointToPlane(Vector3 point, Plane plane, ref Vector3 projection, ref float distance)
    {
        distance = plane.GetDistanceToPoint(point);
        projection = point - plane.normal * distance;
    }

    /// <summary>
    /// pos is within distance of apex and inside the horizontal cone around forward whose half
    /// angle has the cosine cosHalfAngle.
    /// </summary>
    public static bool IsPosInsideCone(Vector3 apex, Vector3 forward, float distance, float cosHalfAngle, Vector3 pos)
    {
        Vector3 toPos = pos - apex;
        if (toPos.sqrMagnitude > distance * distance)
        {
            return false;
        }
        toPos.y = 0f;
        forward.y = 0f;
        return Vector3.Dot(toPos.normalized, forward.normalized) > cosHalfAngle;
    }

    /// <summary>
    /// pos is inside the camera's view and a sphere cast from the camera reaches it unblocked.
    /// maxDistance 0 means no distance limit.
    /// </summary>
    public static bool IsPosInsideFrustrumSpherecast(Vector3 pos, GameObject cam, float radius, int layerMask, float maxDistance)
    {
        Vector3 viewport = cam.GetComponent<Camera>().WorldToViewportPoint(pos);
        if (viewport.z <= 0f || viewport.x < 0f || viewport.x > 1f || viewport.y < 0f || viewport.y > 1f)
        {
            return false;
        }
        if (maxDistance > 0f && !CloserThanDistance(cam.transform.position, pos, maxDistance))
        {
            return false;
        }
        return !SphereCastBetweenPoints(cam.transform.position, pos, radius, layerMask);
    }

    /// <summary>
    /// True when something on layerMask lies between a and b, both raised by heightOffset.
    /// </summary>
    public static bool RayBetweenPoints(Vector3 a, Vector3 b, int layerMask, float heightOffset = 0f)
    {
        a.y += heightOffset;
        b.y += heightOffset;
        Vector3 dir = b - a;
        return Physics.Raycast(a, dir.normalized, dir.magnitude, layerMask);
    }

    /// <summary>
    /// True when a sphere of the radius hits something on layerMask on its way from a to b.
    /// </summary>
    public static bool SphereCastBetweenPoints(Vector3 a, Vector3 b, float radius, int layerMask)
    {
        Vector3 dir = b - a;
        RaycastHit hit;
        return Physics.SphereCast(a, radius, dir.normalized, out hit, dir.magnitude, layerMask);
    }

    /// <summary>
    /// Casts down from just above point onto the navigation geometry. floor is the hit point, or
    /// point itself when nothing is found.
    /// </summary>
    public static bool GetFloorFromPoint(Vector3 point, out Vector3 floor, float distance = 2f)
    {
        const float lift = 0.1f;
        RaycastHit hit;
        if (Physics.Raycast(point + Vector3.up * lift, -Vector3.up, out hit, distance + lift, GetCollisionLayerMask(Constants.COL_LAYER_MASKS.NAVIGATION)))
        {
            floor = hit.point;
            return true;
        }
        floor = point;
        return false;
    }

    #endregion

    #region COLLECTIONS

    /// <summary>
    /// Fisher-Yates shuffle in place.
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    #endregion

    #region SCENES_AND_TEXT

    /// <summary>
    /// Name of the scene behind a SCENES value.
    /// </summary>
    public static string SceneToString(Constants.SCENES scene)
    {
        switch (scene)
        {
            case Constants.SCENES.MAIN_MENU:
                return "MainMenu";
            case Constants.SCENES.SCORE_SCREEN:
                return "ScoreScreen";
        }
        return string.Empty;
    }

    // The 13 chapters in play order.
    private static readonly string[] chapterScenes =
    {
        "Level_1-1", "Level_1-2", "Level_1-3",
        "Level_2-1", "Level_2-2", "Level_2-3",
        "Level_3-1", "Level_3-2", "Level_3-3",
        "Level_4-1", "Level_4-2", "Level_4-3", "Level_4-4"
    };

    /// <summary>
    /// Scene name of a chapter, counted from 1; empty outside 1..13.
    /// </summary>
    public static string SceneIndexToString(int chapter)
    {
        if (chapter < 1 || chapter > chapterScenes.Length)
        {
            return string.Empty;
        }
        return chapterScenes[chapter - 1];
    }

    /// <summary>
    /// Seconds as "mm:ss", or "h:mm:ss" from one hour.
    /// </summary>
    public static string SecondsToTime(int seconds)
    {
        int hours = seconds / 3600;
        int minutes = (seconds % 3600) / 60;
        int secs = seconds % 60;
        if (hours > 0)
        {
            return string.Format("{0}:{1:00}:{2:00}", hours, minutes, secs);
        }
        return string.Format("{0:00}:{1:00}", minutes, secs);
    }

    #endregion

    #region UI_AND_INPUT

    /// <summary>
    /// Selects the button and clicks it, as a submit on it would; a button that can't be used is
    /// left alone.
    /// </summary>
    public static void SimulateButtonClick(Button button, EventSystem eventSystem)
    {
        if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
        {
            return;
        }
        if (eventSystem != null)
        {
            eventSystem.SetSelectedGameObject(button.gameObject);
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// Waits the given seconds of real time, whatever the time scale.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Runs while action is held and condition holds: onUpdate gets the progress 0..1 each frame,
    /// onSuccess runs once the button has been held for seconds, onFail when it is released or
    /// the condition fails before that.
    /// </summary>
    public static IEnumerator HoldingButton(PlayerAction action, Func<bool> condition, Action onSuccess, Action onFail, Action<float> onUpdate, float seconds = 0.5f)
    {
        float held = 0f;
        while (action.IsPressed && condition())
        {
            held += Time.deltaTime;
            float progress = seconds > 0f ? Mathf.Clamp01(held / seconds) : 1f;
            if (onUpdate != null)
            {
                onUpdate(progress);
            }
            if (held >= seconds)
            {
                if (onSuccess != null)
                {
                    onSuccess();
                }
                yield break;
            }
            yield return null;
        }
        if (onFail != null)
        {
            onFail();
        }
    }

    #endregion
}
