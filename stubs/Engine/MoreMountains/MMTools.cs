// Stand-in for MoreMountains' MMTools (MoreMountains.Tools): singletons, the event bus and a state machine.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MoreMountains.Tools
{
    public class MMSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        // The live one in the scene, else a new GameObject carrying T.
        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                if (_instance == null)
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _instance = this as T;
        }
    }

    public interface MMEventListener<T>
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<object>> _listeners = new Dictionary<Type, List<object>>();

        public static void AddListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (!_listeners.TryGetValue(typeof(T), out var list))
                _listeners[typeof(T)] = list = new List<object>();
            if (!list.Contains(listener))
                list.Add(listener);
        }

        public static void RemoveListener<T>(MMEventListener<T> listener) where T : struct
        {
            if (_listeners.TryGetValue(typeof(T), out var list))
                list.Remove(listener);
        }

        // Listeners whose object was destroyed without stopping to listen are dropped.
        public static void TriggerEvent<T>(T evt) where T : struct
        {
            if (!_listeners.TryGetValue(typeof(T), out var list))
                return;
            list.RemoveAll(l => l is Object o && o == null);
            foreach (MMEventListener<T> listener in list.ToArray())
                listener.OnMMEvent(evt);
        }
    }

    public static class EventRegister
    {
        public static void MMEventStartListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.AddListener(caller);

        public static void MMEventStopListening<T>(this MMEventListener<T> caller) where T : struct => MMEventManager.RemoveListener(caller);
    }

    public class MMStateMachine<T> where T : struct, Enum
    {
        public T CurrentState { get; protected set; }
        public T PreviousState { get; protected set; }

        public virtual void ChangeState(T newState)
        {
            if (EqualityComparer<T>.Default.Equals(newState, CurrentState))
                return;
            // Unlike MMTools' MMStateMachine, no OnStateChange callback or state change event is
            // raised; only the two properties move.
            PreviousState = CurrentState;
            CurrentState = newState;
        }
    }
}
