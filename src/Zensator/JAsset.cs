/*
 * Wraps one named asset of a given eAssetType and loads it on demand. Load or LoadAsync fills the
 * private loaded object, and IsLoaded reports whether that object is non-null. Instantiate or
 * InstantiateAsync then clone it as a GameObject. Only the UnityResources type goes through
 * Resources; for the other types the load result stays at its default value. Instantiate returns
 * null while nothing is loaded, so callers load first.
 */
using System;
using Newtonsoft.Json;
using System.Xml;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using UnityEngine;

namespace Zensator
{
    public enum eAssetType { UnityResources, RawBinary, Text, Json, Xml, JBinary }

    public class JAsset
    {
        eAssetType _assetType;
        string _assetName;

        /// <summary>
        /// Holds the object returned by Resources, typed as UnityEngine.Object. It stays null until
        /// a UnityResources load returns something, and loads of other types leave it unchanged.
        /// </summary>
        object _implAsset;

        public string AssetName { get { return _assetName; } }
        public eAssetType AssetType { get { return _assetType; } }

        public bool IsLoaded { get { return _implAsset != null; } }

        public JAsset(eAssetType asset_type, string asset_name)
        {
            _assetName = asset_name;
            _assetType = asset_type;
        }
        
        /// <summary>
        /// The direct cast throws InvalidCastException if the loaded object is not a T. The event
        /// fires when T is GameObject or one of its base types, so Load&lt;GameObject&gt;() and
        /// Load&lt;UnityEngine.Object&gt;() raise it but Load&lt;Texture2D&gt;() does not. It fires
        /// with r even when r is null.
        /// </summary>
        public T Load<T>()
        {
            T r = default(T);
            switch (_assetType)
            {
                case eAssetType.UnityResources:
                    _implAsset = Resources.Load<UnityEngine.Object>(_assetName);
                    r = (T)_implAsset;
                    break;
                case eAssetType.RawBinary:
                    break;
                case eAssetType.Text:
                    break;
                case eAssetType.Json:
                    break;
                case eAssetType.Xml:
                    break;
            }
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                JEventHandler.ExecuteEvent(JEvents.OnGameObjectAssetLoaded, r);
            }
            return r;
        }
        /// <summary>
        /// Follows the same flow as Load, but awaits the Resources request before storing and
        /// casting the result, so the cast and event rules are the same.
        /// </summary>
        public async Task<T> LoadAsync<T>()
        {
            T r = default(T);
            switch (_assetType)
            {
                case eAssetType.UnityResources:
                    _implAsset = await Resources.LoadAsync<UnityEngine.Object>(_assetName);
                    r = (T)_implAsset;
                    break;
                case eAssetType.RawBinary:
                    break;
                case eAssetType.Text:
                    break;
                case eAssetType.Json:
                    break;
                case eAssetType.Xml:
                    break;
            }
            if (typeof(T).IsAssignableFrom(typeof(GameObject)))
            {
                JEventHandler.ExecuteEvent(JEvents.OnGameObjectAssetLoaded, r);
            }
            return r;
        }

        public float GetLoadProgress()
        {
            return 0f;
        }
        public bool IsLoadDone() { return false; }

        public void Release()
        {
            switch (_assetType)
            {
                case eAssetType.UnityResources:
                    break;
                case eAssetType.RawBinary:
                    break;
                case eAssetType.Text:
                    break;
                case eAssetType.Json:
                    break;
                case eAssetType.Xml:
                    break;
            }
        }

        public static bool AddressableResourceExists(object key) { return false; }

        /// <summary>
        /// The loaded object is converted with as, so an object that is not a GameObject becomes
        /// null before cloning. The UnityResources case clones the prefab as it is; every other
        /// type also forces the clone active.
        /// </summary>
        public UnityEngine.GameObject Instantiate(Vector3 pos, Quaternion rot, Transform parent = null)
        {
            if (_implAsset == null) return null;
            switch (this.AssetType)
            {
                case eAssetType.UnityResources:
                    return UnityEngine.GameObject.Instantiate(_implAsset as UnityEngine.GameObject, pos, rot, parent);
                case eAssetType.JBinary:
                default:
                    var go = UnityEngine.GameObject.Instantiate(_implAsset as GameObject, pos, rot, parent);
                    // 비활성 prefab 으로 만들어진 게임오브젝트는 instantiate 해도 비활성인 채로 만들어진다
                    // flyweight 필수로 적용되도록 만들면서 에디터 상에서는 Activate 된 채로 볼 수 있도록...
                    go?.SetActive(true);
                    return go;
            }
        }

        /// <summary>
        /// Both handled types run the synchronous Instantiate underneath. An exception from it is
        /// logged with the asset name and message, and that case yields null, as does any other
        /// asset type.
        /// </summary>
        public async Task<UnityEngine.GameObject> InstantiateAsync(Vector3 pos, Quaternion rot, Transform parent = null)
        {
            try
            {
                switch (this.AssetType)
                {
                    case eAssetType.UnityResources:
                        return Instantiate(pos, rot, parent);
                    case eAssetType.JBinary:
                        return Instantiate(pos, rot, parent);
                }
            }
            catch (Exception ex)
            {
                JLogger.WriteError("[JAsset][{0}]{1}", _assetName, ex.Message);
            }
            await Task.FromResult(0);
            return null;
        }
        public static async Task DownloadAllAssets(List<string> keys)
        {
            await Task.Delay(0);
        }
        public static float GetDownloadPercent()
        {
            return 0;
        }
    }
}
