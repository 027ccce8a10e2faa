// Stand-in for the Unity engine UI (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Screen-to-rectangle conversions, computed from the rect's transform and the camera.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Casts the screen point onto the rectangle's plane (through the camera, or straight along +z for an
        /// overlay canvas when the camera is null) and returns the hit in the rectangle's local space.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(0f, 0f);
            if (rect == null)
            {
                return false;
            }
            Ray ray = cam != null
                ? cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f))
                : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
            float enter;
            if (!plane.Raycast(ray, out enter))
            {
                return false;
            }
            Vector3 local = rect.InverseTransformPoint(ray.GetPoint(enter));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
