// Stand-in for Unity's RectTransformUtility: screen points to a rectangle's local space, by casting
// the screen point's ray onto the rectangle's plane.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With no camera (screen-space overlay) the ray runs straight into the screen from the
        // pixel; with one it runs from the camera through the pixel. False when it misses the plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin;
            Vector3 direction;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                direction = Vector3.forward;
            }
            else
            {
                origin = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane));
                direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, cam.nearClipPlane + 1f)) - origin;
            }

            var normal = rect.rotation * Vector3.forward;
            float along = Vector3.Dot(direction, normal);
            if (Mathf.Approximately(along, 0f))
            {
                return false;
            }
            float distance = Vector3.Dot(rect.position - origin, normal) / along;
            if (distance < 0f)
            {
                return false;
            }
            localPoint = rect.InverseTransformPoint(origin + direction * distance);
            return true;
        }
    }
}
