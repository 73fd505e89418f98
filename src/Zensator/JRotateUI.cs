/*
 * Spins the object around its local Z axis at Speed degrees per second.
 */
using UnityEngine;

namespace Zensator
{
    public class JRotateUI : MonoBehaviour
    {
        public float Speed = 10f;

        void Update()
        {
            transform.Rotate(Vector3.forward, (Speed * Time.deltaTime));
        }
    }
}
