/*
 * Hides the inherited transform property with one that reads base.transform once and returns the
 * cached reference on later reads.
 */
using UnityEngine;

public abstract class BaseMonoBehaviour : MonoBehaviour
{
    private bool initTransform = false;
    private Transform cachedTransform = null;

    public new Transform transform
    {
        get
        {
            if (initTransform == false)
            {
                cachedTransform = base.transform;
                initTransform = true;
            }
            return cachedTransform;
        }
    }
}
