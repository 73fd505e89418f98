/*
 * Singleton that sets up HUD canvases and spawns HUD elements into them. Awake picks a Canvas and
 * adds an Overlay2D and a World3D JHeadUpDisplayCanvas onto it, both using the main camera.
 * MakeHud loads a prefab asynchronously, finds the canvas for the requested type, initializes the
 * element against it and registers it there for fading. Canvases are kept in one list and looked
 * up by index or by type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;
using UnityEngine.UI;

namespace Zensator
{
	public class JHeadUpDisplayManager : JSingleton<JHeadUpDisplayManager>
	{
        #region .. Variables ..
        [SerializeField]
        protected List<JHeadUpDisplayCanvas> _hudCanvas = new List<JHeadUpDisplayCanvas>();
        public List<JHeadUpDisplayCanvas> HudCanvas { get { return _hudCanvas; } }

        [SerializeField]
        protected JHeadUpDisplayCanvas _defaultHudCanvas;
        public JHeadUpDisplayCanvas DefaultHudCanvas { get { return _defaultHudCanvas; } }

        [SerializeField]
        protected Canvas _defaultCanvas;
        public Canvas DefaultCanvas { get { return _defaultCanvas; } }

        [SerializeField]
        protected Canvas _damageFontCanvas;
        public Canvas DamageFontCanvas { get { return _damageFontCanvas; } }
        
        [SerializeField]
        protected string _prefabPrefix;

        [SerializeField]
        protected GameObject _damageFontPrefab;
        #endregion                
       
        #region .. Unity Functions ..
        public virtual void Awake()
        {
            if (null == _defaultCanvas)
            {
                // With none assigned, any active Canvas found in the scene is used.
                _defaultCanvas = FindObjectOfType<Canvas>();
            }

            if (_defaultCanvas != null)
            {
                // Both HUD canvases are added as components on the same Canvas GameObject; only
                // the overlay one is kept as the default.
                _defaultHudCanvas = MakeHudCanvas(eHudType.Overlay2D, _defaultCanvas, Camera.main);
                MakeHudCanvas(eHudType.World3D, _defaultCanvas, Camera.main);
            }

            if (null == _damageFontCanvas)
            {
                // Damage fonts share the default canvas unless one is assigned, so this can still
                // be null if no Canvas was found.
                _damageFontCanvas = _defaultCanvas;
            }
        }

        public async Task<JHeadUpDisplay> MakeHud(eHudType hud_type, string prefab_name, Transform targetTM, Transform parentTM = null)
        {
            // The name gets _prefabPrefix in front, and the object is created at the origin with
            // no parent, leaving its placement to Initialize.
            GameObject hud_object = await JAssetManager.InstantiateAsync(_prefabPrefix +prefab_name, Vector3.zero, Quaternion.identity, null);
            
            // Null when loading fails or the prefab has no JHeadUpDisplay component.
            if (null == hud_object || null == hud_object.GetComponent<JHeadUpDisplay>())
            {
                return null;
            }

            var hud = hud_object.GetComponent<JHeadUpDisplay>();

            var hud_canvas = GetHudCanvas(hud_type);
            hud.Initialize(hud_canvas, targetTM, parentTM);
            
            hud_canvas.AddHud(hud);
            return hud;
        }

        #endregion

        public bool AddHudCanvas(JHeadUpDisplayCanvas hud_canvas)
        {
            if (null == hud_canvas) { return false; }

            _hudCanvas.Add(hud_canvas);
            return true;
        }

        public JHeadUpDisplayCanvas MakeHudCanvas(eHudType hud_type, Canvas canvas, Camera camera)
        {
            // Each call adds another component to the Canvas GameObject, so several HUD canvases
            // can share one Canvas.
            var hud_canvas = canvas.gameObject.AddComponent<JHeadUpDisplayCanvas>();
            hud_canvas.Initialize(hud_type, canvas, camera);

            AddHudCanvas(hud_canvas);

            return hud_canvas;
        }

        public JHeadUpDisplayCanvas GetHudCanvas(int idx)
        {
            if (_hudCanvas.Count <= idx)
            {
                return null;
            }
            return _hudCanvas[idx];
        }

        public JHeadUpDisplayCanvas GetHudCanvas(eHudType type)
        {
            // The first canvas of that type in list order wins, so canvases already listed before
            // Awake come ahead of the ones Awake makes.
            return _hudCanvas.FirstOrDefault(h=>h.HudType == type);
        }
    }
}
