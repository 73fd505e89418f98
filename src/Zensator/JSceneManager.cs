/*
 * Registers every JScene under this object by its GameObject name and switches the active one by
 * toggling GameObjects. Awake stores the static instance and collects scenes, deactivating all but
 * the start scene; Start then switches to the start scene if one is set. The active scene is
 * JScene.Current, which each scene also sets in its own OnEnable. ChangeScene deactivates the
 * previous scene, assigns and activates the new one, then runs the optional callback.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using System.Threading.Tasks;

namespace Zensator
{
    public class JSceneManager : MonoBehaviour
    {
        public static JSceneManager Instance;

        public IDictionary<string, JScene> Scenes { get { return _scenes; } }

        public JScene ActiveScene { get { return JScene.Current; } set { JScene.Current = value; } }

        public JScene StartScene { get { return _startScene; } }

        protected JScene _startScene;
        public IDictionary<string, JScene> _scenes = new Dictionary<string, JScene>();

        public void Awake()
        {
            Instance = this;
            collect_scenes();
        }

        public virtual void Start()
        {
            if (StartScene != null)
            {
                // Called from Start so that every scene is already registered and deactivated by
                // Awake before one is shown.
                ChangeScene(StartScene).WrapErrors();
            }
        }

        // 씬 추가
        public void AddScene(JScene scene)
        {
            // Keyed by GameObject name, so two scenes with the same name leave only the later one
            // registered.
            _scenes[scene.Name] = scene;
        }

        public void RemoveScene(JScene scene)
        {
            if (null == scene)
                return;

            _scenes.TryRemove(scene.Name);

            GameObject.Destroy(scene.gameObject);
        }

        public JScene FindScene(string key)
        {
            JScene scene;
            _scenes.TryGetValue(key, out scene);
            return scene;
        }

        public JScene GetFirstScene()
        {
            // Returns null when no scene is registered; otherwise the first in Dictionary
            // enumeration order, which Dictionary does not guarantee.
            return _scenes.Values.FirstOrDefault();
        }

        protected void collect_scenes()
        {
            // collect scene from child
            foreach (var scene in GetComponentsInChildren<JScene>(true))
            {
                AddScene(scene);
            }

            // disable all scene gameobject
            foreach (var scene in Scenes.Values)
            {
                // When StartScene is null, every collected scene is deactivated here.
                if (StartScene != scene)
                {
                    scene.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Completes without yielding, because the scene overload it awaits contains no await of
        /// its own.
        /// </summary>
        public async Task<bool> ChangeScene(string scene_name, System.Action fun_changed = null, System.Action<float> fun_progress = null, bool use_fade = false)
        {
            return await ChangeScene(FindScene(scene_name), fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene<T>(System.Action fun_changed = null, System.Action<float> fun_progress = null, bool use_fade = false) where T : JScene
        {
            // Looks up by the class name, so it finds a scene only when its GameObject carries
            // that name; ChangeScene<TitleScene>() searches for the key "TitleScene".
            return await ChangeScene(typeof(T).Name, fun_changed, fun_progress, use_fade);
        }

        public async Task<bool> ChangeScene(JScene scene, System.Action fun_changed = null, System.Action<float> fun_progress = null, bool use_fade = false)
        {
            if (null == scene)
            {
                JLogger.WriteError("NULL scene");
                return false;
            }
            // Asking for the scene that is already active only makes sure it is shown, skips the
            // callback and returns false.
            if (ActiveScene == scene)
            {
                ActiveScene.gameObject.SetActive(true);
                return false;
            }

            if (ActiveScene != null)
            {
                ActiveScene.gameObject.SetActive(false);
            }

            // Assigned before activation; the scene's OnEnable then sets the same value again.
            ActiveScene = scene;

            if (scene != null)
            {
                scene.gameObject.SetActive(true);
            }

            fun_changed?.Invoke();

            return true;
        }
    } // class
} // namespace
