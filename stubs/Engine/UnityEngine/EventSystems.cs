// Stand-in for Unity (UnityEngine.EventSystems): the current event system and a rectangle raycast over UI graphics.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; set; }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (ReferenceEquals(current, this))
            {
                current = null;
            }
        }

        // A hit is an active, enabled raycast-target Graphic whose rectangle (centred on its position in
        // pixels, sizeDelta scaled by lossyScale) holds the point.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 p = eventData.position;
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                RectTransform rt = g.transform as RectTransform;
                if (!g.enabled || !g.raycastTarget || rt == null)
                {
                    continue;
                }

                Vector3 c = rt.position, s = rt.lossyScale;
                if (Mathf.Abs(p.x - c.x) * 2 <= Mathf.Abs(rt.sizeDelta.x * s.x) && Mathf.Abs(p.y - c.y) * 2 <= Mathf.Abs(rt.sizeDelta.y * s.y))
                {
                    raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
                }
            }
        }
    }
}
