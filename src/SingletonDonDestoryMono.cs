/*
 * Gives each component type T one persistent instance. Instance creates a GameObject carrying T on
 * first access, and Awake keeps the first registered copy alive across scene loads and destroys
 * later duplicates.
 */
using UnityEngine;

public class SingletonDonDestoryMono<T> :BaseMonoBehaviour where T : MonoBehaviour
{
    private static readonly object sync = new object();
    private static T instance = default(T);

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                lock (sync)
                {
                    instance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
            }
            return instance;
        }
    }

    public static bool HasInstance
    {
        get
        {
            return instance != null;
        }
    }


    protected virtual void Awake()
    {

        if (instance != null)
        {
            // The component that registered itself returns without being destroyed.
            if (!instance.Equals(this))
                Destroy(this.gameObject);

            return;
        }


        instance = GetComponent<T>();
        DontDestroyOnLoad(this.gameObject);



    }


}
