/*
 * Holds a group of HUD elements that share one Canvas, one camera and one placement mode.
 * Initialize sets these, and elements join the group through AddHud. In each LateUpdate, once both
 * the canvas and the camera are set, every registered element is faded by its distance from the
 * camera. RemoveHud and ClearHud destroy the elements' GameObjects as well as dropping them from
 * the list.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Zensator
{
    public enum eHudType { Overlay2D, World3D }

    public class JHeadUpDisplayCanvas : MonoBehaviour
    {
        #region .. Variables ..
        [SerializeField]
        protected eHudType _hudType;
        public eHudType HudType { get { return _hudType; } }

        [SerializeField]
        protected float _fadeDistance;
        public float FadeDistance { get { return _fadeDistance; } }

        [SerializeField]
        protected Canvas _canvas = null;
        public Canvas Canvas { get { return _canvas; } }

        [SerializeField]
        protected Camera _camera = null;
        public Camera Camera 
        { 
            get { return _camera; }
            set { _camera = value; }
        }

        protected List<JHeadUpDisplay> _huds = new List<JHeadUpDisplay>();
        #endregion

        public void Initialize(eHudType hud_type, Canvas canvas, Camera camera)
        {
            _hudType = hud_type;
            _canvas = canvas;
            _camera = camera;
        }

        public virtual void LateUpdate()
        {
            if (null == _canvas || null == _camera) { return; }

            if (HudType == eHudType.World3D)
            {
                sort_huds();
            }
            
            // Fading is off when the distance is zero or negative.
            if (_fadeDistance > 0)
            {
                Vector3 cameraPosition = _camera.transform.position;

                foreach (JHeadUpDisplay hud in _huds)
                {
                    // Measured from where the HUD stands over its target, since a hidden HUD stops following it.
                    Vector3 hudPosition = hud.TargetTM != null ? hud.TargetTM.position + Vector3.up * hud.OffsetYPos : hud.transform.position;
                    float distance = (hudPosition - cameraPosition).magnitude;
                    // Alpha is 1 up to the fade distance and 0 from two units beyond it, linear in
                    // between; with a fade distance of 10, a HUD 11 units away gets 0.5.
                    float alpha = Mathf.InverseLerp(_fadeDistance + 2, _fadeDistance, distance);  //------ 멀리 있을수록 hud 숨기기 - fadeDistance 값에 따라 숨기는 연출
                    hud.SetAlpha(alpha);
                }
            }
        }
        
        public JHeadUpDisplay AddHud(JHeadUpDisplay hud)
        {
            if (null == hud) { return null; }

            // There is no duplicate check, so adding the same element twice lists it twice.
            _huds.Add(hud);
            return hud;
        }

        public bool RemoveHud(JHeadUpDisplay hud)
        {
            if (null == hud) { return false; }

            // Unity destroys the object at the end of the frame, so the reference is still usable
            // for the list removal below.
            Destroy(hud.gameObject);

            _huds.Remove(hud);
            return true;
        }

        public void ClearHud()
        {
            foreach (JHeadUpDisplay hud in _huds)
            {
                Destroy(hud.gameObject);
            }
            _huds.Clear();
        }

        public JHeadUpDisplay GetHud(int idx)
        {
            // An index at or past the end gives null.
            if (_huds.Count <= idx)
            {
                return null;
            }
            return _huds[idx];
        }

        protected void sort_huds()
        {
        }
    }
}
