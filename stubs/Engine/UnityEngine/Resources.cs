// Stand-in for Unity (UnityEngine): Resources as a registry of assets by path that the host fills; AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static GameObject prefabRoot;

        // Stand-in only: makes an asset loadable under a path such as "04. Item/Item".
        public static void Register(string path, Object asset)
        {
            if (string.IsNullOrEmpty(asset.name))
                asset.name = path.Substring(path.LastIndexOf('/') + 1);
            assets[path] = asset;
        }

        // Stand-in only: an empty prefab under the inactive, kept prefab root, so it gets no lifecycle until cloned.
        public static GameObject CreatePrefab(string path)
        {
            if (prefabRoot == null)
            {
                prefabRoot = new GameObject("Prefabs");
                prefabRoot.SetActive(false);
                Object.DontDestroyOnLoad(prefabRoot);
            }
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.transform.SetParent(prefabRoot.transform, false);
            Register(path, go);
            return go;
        }

        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) && asset != null ? asset : null;

        public static T Load<T>(string path) where T : Object
        {
            Object asset = Load(path);
            return asset as T ?? (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null);
        }

        // The assets whose path lies directly in the folder.
        public static Object[] LoadAll(string path)
        {
            string folder = path.TrimEnd('/');
            return assets.Where(a => a.Value != null && a.Key.Substring(0, Math.Max(a.Key.LastIndexOf('/'), 0)) == folder)
                .Select(a => a.Value).ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load<T>(path));

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.SetDone();
            return operation;
        }

        internal static void Reset()
        {
            assets.Clear();
            prefabRoot = null;
        }
    }

    // isDone is set as soon as the work is done (from any thread); completed fires on the main thread during the
    // next frame. A handler added after that is not called.
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        volatile bool _done;
        int _doneFrame;
        bool _fired;
        Action<AsyncOperation> _completed;

        public bool isDone => _done;

        public float progress => _done ? 1f : 0f;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (!_fired)
                    _completed += value;
            }
            remove => _completed -= value;
        }

        internal void SetDone()
        {
            lock (pending)
            {
                if (_done)
                    return;
                _doneFrame = Time.frameCount;
                _done = true;
                pending.Add(this);
            }
        }

        internal static void FireCompleted()
        {
            AsyncOperation[] due;
            lock (pending)
            {
                due = pending.Where(o => o._doneFrame < Time.frameCount).ToArray();
                pending.RemoveAll(o => o._doneFrame < Time.frameCount);
            }
            foreach (AsyncOperation operation in due)
            {
                operation._fired = true;
                Action<AsyncOperation> handlers = operation._completed;
                operation._completed = null;
                try
                {
                    handlers?.Invoke(operation);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            lock (pending)
                pending.Clear();
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            SetDone();
        }

        public Object asset { get; }
    }
}
