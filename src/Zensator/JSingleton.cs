using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Scene singleton: Instance is the live T in the scene, found on first use and found again
    /// when the cached one was destroyed; null when the scene has none.
    /// </summary>
    public class JSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so the scene is searched again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
