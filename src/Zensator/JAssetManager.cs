/*
 * Turns an asset name and type into a JAsset, loads it and clones it, all through static methods.
 * Every path goes through GetAsset, which builds a fresh JAsset or, when caching is requested,
 * reuses one from the shared static dictionary. The instantiating overloads check IsLoaded first,
 * so a cached asset is loaded only once before its clones are made. Overloads without a type
 * argument use DefaultAssetType, which callers set beforehand.
 */
using System;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    public class JAssetManager
    {
        /// <summary>
        /// 해당 로우레벨에서 사용할 에셋 종류
        /// </summary>
        public static eAssetType DefaultAssetType { get; set; }

        /// <summary>
        /// Keyed by asset name only. A later request for the same name with a different asset type
        /// gets the first cached JAsset, with its original type. Entries stay until ReleaseAsset
        /// or ReleaseCachingAssets.
        /// </summary>
        public static IDictionary<string, JAsset> _cachingAssets = new Dictionary<string, JAsset>();

        /// <summary>
        /// Without caching, every call returns a new, unloaded JAsset and stores nothing. With
        /// caching, the first call for a name creates and stores the asset, and later calls return
        /// that same instance. A load done through one call is therefore visible to the next:
        /// calling GetAsset(t, "a", true) twice gives one object whose IsLoaded stays true after
        /// the first load.
        /// </summary>
        public static JAsset GetAsset(eAssetType asset_type, string assetName, bool caching = false)
        {
            JAsset jAsset = null;

            if (caching == false || _cachingAssets.ContainsKey(assetName) == false)
            {
                // caching 사용 유무 : 사용 시 불러온 경험이 있는 asset 은 실제 생성자를 호출하지 않는다
                jAsset = new JAsset(asset_type, assetName);

                if (caching)
                    _cachingAssets.Add(assetName, jAsset);
            }
            else if (caching)
            {
                jAsset = _cachingAssets[assetName];
            }
            return jAsset;
        }

        public static JAsset GetAsset(string assetName, bool caching = false)
        {
            return GetAsset(DefaultAssetType, assetName, caching);
        }
        /// <summary>
        /// Loads synchronously through the JAsset, so the cast and event rules of JAsset.Load
        /// apply. IsLoaded is not checked here, so even a cached asset is loaded again on each
        /// call.
        /// </summary>
        public static T Load<T>(eAssetType asset_type, string assetName, bool caching = false)
        {
            var asset = GetAsset(asset_type, assetName, caching);
            if (asset == null) return default;

            return asset.Load<T>();
        }
        public static T Load<T>(string assetName, bool caching = false)
        {
            return Load<T>(DefaultAssetType, assetName, caching);
        }
        public static async Task<T> LoadAsync<T>(eAssetType asset_type, string assetName, bool caching = false)
        {
            var asset = GetAsset(asset_type, assetName, caching);
            return await asset.LoadAsync<T>();
        }
        public static async Task<T> LoadAsync<T>(string assetName, bool caching = false)
        {
            return await LoadAsync<T>(DefaultAssetType, assetName, caching);
        }
        /// <summary>
        /// Releases the cached asset before dropping its entry. For a name that is not cached,
        /// Dictionary.Remove finds no key and leaves the cache unchanged.
        /// </summary>
        public static void ReleaseAsset(string assetName)
        {
            var asset = _cachingAssets.GetValue(assetName);
            asset?.Release();
            _cachingAssets.Remove(assetName);
        }
        /// <summary>
        /// Releases every cached asset, then empties the cache. Resources.UnloadUnusedAssets runs
        /// last so that objects held only by the dropped JAsset instances can be unloaded.
        /// </summary>
        public static void ReleaseCachingAssets()
        {
            foreach (var item in _cachingAssets.Values)
                item.Release();

            _cachingAssets.Clear();
            Resources.UnloadUnusedAssets();
        }
        #region sync
        /// <summary>
        /// Looks the component up on the new GameObject itself; GetComponent returns null when that
        /// object has no T.
        /// </summary>
        public static T Instantiate<T>(eAssetType asset_type, string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null)
            where T : UnityEngine.Component
        {
            var go = Instantiate(asset_type, assetName, pos, rot, parent);
            if (go == null) return null;
            return go.GetComponent<T>();
        }
        /// <summary>
        /// This overload and the next two accept only MonoBehaviour types, which is narrower than
        /// the Component overload they call.
        /// </summary>
        public static T Instantiate<T>(eAssetType asset_type, string assetName)
            where T : MonoBehaviour
        {
            return Instantiate<T>(asset_type, assetName, Vector3.zero, Quaternion.identity, null);
        }
        public static T Instantiate<T>(string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null)
            where T : MonoBehaviour
        {
            return Instantiate<T>(DefaultAssetType, assetName, pos, rot, parent);
        }
        public static T Instantiate<T>(string assetName)
            where T : MonoBehaviour
        {
            return Instantiate<T>(DefaultAssetType, assetName, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Never uses the cache, so each call builds a new JAsset and loads it again before
        /// cloning. Load&lt;GameObject&gt; here also raises the loaded-GameObject event. A null or
        /// empty name returns null before any load.
        /// </summary>
        public static UnityEngine.GameObject Instantiate(eAssetType asset_type, string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            var asset = GetAsset(asset_type, assetName);
            if (asset == null) return null;

            if (asset.IsLoaded == false)
                asset.Load<GameObject>();
            return asset.Instantiate(pos, rot, parent);
        }
        #endregion

        #region async
        public static async Task<UnityEngine.GameObject> InstantiateAsync(eAssetType asset_type, string assetName)
        {
            return await InstantiateAsync(asset_type, assetName, Vector3.zero, Quaternion.identity, null);
        }
        public static async Task<UnityEngine.GameObject> InstantiateAsync(string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null, bool caching = false)
        {
            return await InstantiateAsync(DefaultAssetType, assetName, pos, rot, parent, caching);
        }
        public static async Task<UnityEngine.GameObject> InstantiateAsync(string assetName)
        {
            return await InstantiateAsync(DefaultAssetType, assetName, Vector3.zero, Quaternion.identity, null);
        }
        public static async Task<T> InstantiateAsync<T>(eAssetType asset_type, string assetName)
            where T : class
        {
            return await InstantiateAsync<T>(asset_type, assetName, Vector3.zero, Quaternion.identity, null);
        }
        public static async Task<T> InstantiateAsync<T>(string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null, bool caching = false)
            where T : class
        {
            return await InstantiateAsync<T>(DefaultAssetType, assetName, pos, rot, parent, caching);
        }
        public static async Task<T> InstantiateAsync<T>(string assetName)
            where T : class
        {
            return await InstantiateAsync<T>(DefaultAssetType, assetName, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// With caching, the first call loads the asset and later calls go straight to cloning
        /// because IsLoaded is already true. If the load yields null, IsLoaded stays false, so each
        /// later call tries the load again and the clone step returns null.
        /// </summary>
        public static async Task<GameObject> InstantiateAsync(eAssetType asset_type, string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null, bool caching = false)
        {
            if (string.IsNullOrEmpty(assetName)) return null;
            var asset = GetAsset(asset_type, assetName, caching);
            if (asset == null) return null;

            if (asset.IsLoaded == false)
                await asset.LoadAsync<GameObject>();
            return await asset.InstantiateAsync(pos, rot, parent);
        }

        /// <summary>
        /// A GameObject request returns the clone itself. Any other T is looked up as a component
        /// on the clone, through the same GetComponent call in both remaining branches. A null
        /// clone gives the default, null.
        /// </summary>
        public static async Task<T> InstantiateAsync<T>(eAssetType asset_type, string assetName,
            Vector3 pos, Quaternion rot, Transform parent = null, bool caching = false) where T : class
        {
            var go = await InstantiateAsync(asset_type, assetName, pos, rot, parent, caching);
            if (null == go) return default(T);

            if (typeof(GameObject) == typeof(T))
            {
                return go as T;
            }
            else if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                return go.GetComponent<T>();
            }
            else
            {
                return go.GetComponent<T>();
            }
        }
        #endregion

        /// <summary>
        /// A null key list is skipped; otherwise the download is handed to JAsset.
        /// </summary>
        public static async Task DownloadAllAssets(List<string> downloadAssetKeys)
        {
            if (downloadAssetKeys != null)
                await JAsset.DownloadAllAssets(downloadAssetKeys);
        }
        public static float GetDownloadPercent()
        {
            return JAsset.GetDownloadPercent();
        }
    }
}
