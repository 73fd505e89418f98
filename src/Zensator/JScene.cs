/*
 * A scene component that makes itself the current scene whenever it is enabled, and keeps named
 * child GameObjects as groups that other objects can be parented under. Groups are created by
 * name, looked up or attached to, and destroyed together by ClearGroups.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zensator
{
    public class JScene : MonoBehaviour
    {
        public static JScene Current;
        public string Name { get { return gameObject.name; } set { gameObject.name = value; } }

        protected Dictionary<string, GameObject> _groupGameObjects = new Dictionary<string, GameObject>();

        public virtual void OnEnable()
        {
            Current = this;
        }

        public virtual void OnDisable()
        {
        }

        public void AddGroupGameObject(string groupName)
        {
            var go = new GameObject(groupName);
            go.transform.parent = transform;

            // Adding a name that already exists replaces the entry, so the earlier group object
            // stays in the hierarchy but is no longer found or destroyed by ClearGroups.
            _groupGameObjects[groupName] = go;
        }

        public GameObject GetGroupGameObject(string groupName)
        {
            if (_groupGameObjects.ContainsKey(groupName))
            {
                return _groupGameObjects[groupName];
            }
            return null;
        }

        public void AttachToGroup(string groupName, GameObject go)
        {
            var group = GetGroupGameObject(groupName);
            // The group must have been added first, because an unknown name yields null here and
            // reading its transform throws.
            go.transform.parent = group.transform;
        }

        public void ClearGroups()
        {
            foreach (var v in _groupGameObjects.Values)
            {
                GameObject.Destroy(v);
            }
            _groupGameObjects.Clear();
        }

    } //class
} //namespace
