using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Base behaviour of the framework's windows, list items and HUDs.
    /// </summary>
    public class JObject : MonoBehaviour
    {
        public virtual void Awake()
        {
        }

        public virtual void OnEnable()
        {
        }

        /// <summary>
        /// Destroys the whole game object, at the end of the frame.
        /// </summary>
        public virtual void Destroy()
        {
            GameObject.Destroy(gameObject);
        }
    }
}
