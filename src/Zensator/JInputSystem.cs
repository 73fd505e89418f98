/*
 * Samples the pointer every frame, tracks how far it moved since the last frame and where button 0
 * was pressed, and raises touch down, drag, up and click events through JEventHandler. The static
 * properties read the instance stored in Awake, so they work only once this component has awoken.
 * Frames with the pointer off-screen zero the movement and raise no events.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zensator
{
    public class JInputSystem : MonoBehaviour
    {
        public static JInputSystem Instance = null;

        Vector3 _mousePosition = Vector3.zero;
        Vector3 _mouseMovement = Vector3.zero;
        Vector3 _mouseDownPosition = Vector3.zero;
        Vector3 _prevMouseDownPosition = Vector3.zero;

        public static Vector3 MousePosition => Instance._mousePosition;
        public static Vector3 MouseMovement => Instance._mouseMovement;

        public static bool IsActive => Instance.gameObject.activeSelf && Instance.enabled;

        public static bool IsMouseMoved => MouseMovement.magnitude != 0;
        public static bool IsPointerOverUI => IsPointerOverUIObject(Instance._mousePosition);


        /// <summary>
        /// Reports no scroll while the component or its object is disabled.
        /// </summary>
        public static float MouseScroll => IsActive ? Input.mouseScrollDelta.y : 0;

        /// <summary>
        /// Does not check the button state: pressing at (100,100) and sitting at (115,115) gives
        /// about 21.2 pixels, which exceeds 20, even after release.
        /// </summary>
        public static bool MouseDraging => ((Instance._mousePosition - Instance._mouseDownPosition).magnitude > 20);




        public void Awake() => Instance = this;

        public void Update()
        {
            _mousePosition = Input.mousePosition;
            checkTouchEvents();
        }

        void checkTouchEvents()
        {
            if (_mousePosition.x < 0 || _mousePosition.y < 0 || _mousePosition.x > Screen.width || _mousePosition.y > Screen.height)
            {
                _mouseMovement = Vector3.zero;
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // Resetting the previous position to the press point makes the press frame's
                // movement zero instead of a jump.
                _mouseDownPosition = _prevMouseDownPosition = _mousePosition;
                JEventHandler.ExecuteEvent(JEvents.OnTouchDown);
            }

            // The previous position still holds last frame's pointer, so this is the per-frame
            // delta.
            _mouseMovement = _mousePosition - _prevMouseDownPosition;
            _prevMouseDownPosition = _mousePosition;

            // Drag fires only for more than 5 pixels of movement within one frame.
            if (Input.GetMouseButton(0) && _mouseMovement.magnitude > 5)
                JEventHandler.ExecuteEvent(JEvents.OnTouchDrag);

            if (Input.GetMouseButtonUp(0))
            {
                JEventHandler.ExecuteEvent(JEvents.OnTouchUp);
                // Exact equality, so moving even one pixel between press and release suppresses
                // the click.
                if (_mousePosition == _mouseDownPosition)
                    JEventHandler.ExecuteEvent(JEvents.OnTouchClick);
            }
        }

        /// <summary>
        /// Needs an active EventSystem; any raycast hit counts as UI.
        /// </summary>
        public static bool IsPointerOverUIObject(Vector2 touchPos)
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = touchPos;
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
            return results.Count > 0;
        }
    }
}
