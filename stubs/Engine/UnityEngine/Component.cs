// Stand-in for Unity (UnityEngine): Component, Behaviour and MonoBehaviour (lifecycle state, coroutines).
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        // Engine state: Awake has run, OnEnable has run (and no OnDisable since), Start has run.
        internal bool awakened, enableCalled, started;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject?.name; set => gameObject.name = value; }

        internal virtual bool isOn => true;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (!value && enableCalled)
                {
                    enableCalled = false;
                    EngineLoop.Call(this, "OnDisable");
                }
                else if (value && awakened && gameObject.activeInHierarchy)
                {
                    EngineLoop.Awaken(this);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !destroyed && gameObject.activeInHierarchy;

        internal override bool isOn => _enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }
}
