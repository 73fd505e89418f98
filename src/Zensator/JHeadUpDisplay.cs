/*
 * Keeps a HUD element placed over a target transform each frame. Initialize stores the owning
 * JHeadUpDisplayCanvas and the target, then parents the element, by default under that canvas.
 * LateUpdate either projects the raised target point to the screen or places the element in the
 * world and turns it toward the camera, depending on the billboard type. The canvas drives
 * SetAlpha for distance fading, and Destroy goes through the canvas so its list stays in step.
 */
using UnityEngine;

namespace Zensator
{
    public enum eHudBillboardType { None, AlwaysFace, RotationY }

	public class JHeadUpDisplay : JObject
	{
        #region .. Variables ..
        public static string _default_path = "SharedData/GUI/Prefabs/HUD/";

        [SerializeField]
        protected eHudBillboardType _billboardType;
        public eHudBillboardType Billboard_type { get { return _billboardType; } }

        [SerializeField]
        protected float _offsetYPos;
        public float OffsetYPos { get { return _offsetYPos; } }

        [SerializeField]
        protected JHeadUpDisplayCanvas _hudCanvas;
        public JHeadUpDisplayCanvas HudCanvas { get { return _hudCanvas; } }

        [SerializeField]
        protected Transform _targetTM;
        public Transform TargetTM { get { return _targetTM; } }

        protected CanvasGroup _canvas_group;
        #endregion

        /// <summary>
        /// Read from the owning canvas, so it is only valid after Initialize.
        /// </summary>
        public eHudType HudType { get { return _hudCanvas.HudType; } }

        public virtual void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
        {
            _hudCanvas = hud_canvas;
            _targetTM = targetTM;

            if (null == parentTM)
            {
                parentTM = _hudCanvas.transform;
            }

            this.transform.SetParent(parentTM);

            JEventHandler.ExecuteEvent(this, "OnHeadUpDisplayInitialized");
        }

        public override void Destroy()
        {
            _hudCanvas.RemoveHud(this);
            
            base.Destroy();
        }

        public virtual void LateUpdate()
        {
            if (_targetTM == null) { return; }

            Vector3 position = _targetTM.position;
            position.y += _offsetYPos;

            // A missing camera is filled from Camera.main and written back to the shared canvas,
            // which also starts the canvas's own fading, since that is skipped while its camera is
            // null.
            if (_hudCanvas.Camera == null)
            {
                _hudCanvas.Camera = Camera.main;
            }
            Camera camera = _hudCanvas.Camera;
            
            if (eHudType.Overlay2D == HudType)
            {
                Vector3 vScreenPoint = camera.WorldToScreenPoint(position);

                // A negative depth means the point is behind the camera; pushing x far to the left
                // keeps the mirrored projection off the screen.
                if (vScreenPoint.z < 0)
                {
                    vScreenPoint.x = -10000;
                }

                // The pixel point is used directly as the world position, which lines up where the
                // canvas maps world units to pixels, as a screen-space overlay canvas does.
                transform.position = vScreenPoint;
                transform.localRotation = Quaternion.identity;
                transform.localScale = Vector3.one;
            }
            else if(eHudType.World3D == HudType)
            {
                transform.position = position;

                if (_billboardType == eHudBillboardType.AlwaysFace)
                {
                    transform.rotation = camera.transform.rotation;
                }
                else if (_billboardType == eHudBillboardType.RotationY)
                {
                    // Only the camera's yaw is copied, so the element turns around the vertical
                    // axis and stays upright.
                    transform.rotation = Quaternion.Euler(0, camera.transform.eulerAngles.y, 0);
                }
            }
        }

        public void SetAlpha(float alpha)
        {
            if( _canvas_group == null)
            {
                _canvas_group = gameObject.GetOrAddComponent<CanvasGroup>();
            }

            _canvas_group.alpha = alpha;
            // A zero alpha deactivates the object, which also stops its LateUpdate; the canvas
            // keeps calling this method and reactivates the object once alpha rises.
            gameObject.SetActive(alpha > 0f);
        }
    }
}
