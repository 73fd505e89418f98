// Stand-in for Unity (UnityEngine.Events): a parameterless event with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Listeners are runtime ones, as AddListener makes in Unity: a clone made by Instantiate starts with none.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        List<UnityAction> _calls;

        List<UnityAction> Calls => _calls ??= new List<UnityAction>();

        public void AddListener(UnityAction call) => Calls.Add(call);

        public void RemoveAllListeners() => Calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in Calls.ToArray())
            {
                call();
            }
        }
    }
}
