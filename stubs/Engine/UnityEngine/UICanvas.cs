// Stand-in for Unity (UnityEngine): Canvas, CanvasGroup and RectTransformUtility's screen/world mapping.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
        }

        // The world point on the rect's z plane that the camera maps to screenPoint (orthographic camera).
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null)
            {
                return false;
            }

            float z = rect.position.z;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, z);
                return true;
            }

            // The mapping is affine on the plane: solve it from the images of its origin and unit axes.
            Vector3 o = cam.WorldToScreenPoint(new Vector3(0, 0, z));
            Vector3 ex = cam.WorldToScreenPoint(new Vector3(1, 0, z)) - o;
            Vector3 ey = cam.WorldToScreenPoint(new Vector3(0, 1, z)) - o;
            float det = ex.x * ey.y - ey.x * ex.y;
            if (Mathf.Abs(det) < 1e-12f)
            {
                return false;
            }

            float dx = screenPoint.x - o.x, dy = screenPoint.y - o.y;
            worldPoint = new Vector3((dx * ey.y - ey.x * dy) / det, (ex.x * dy - ex.y * dx) / det, z);
            return true;
        }
    }
}
