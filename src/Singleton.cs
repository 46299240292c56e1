/*
 * Finds the scene's object of type T on first read and caches it for later reads.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T s_instance;

    public static T instance{
        get{
            // Unity's == treats a destroyed object as null, so a destroyed cached instance
            // triggers a new search. If none is found, the result is null.
            if (s_instance == null)
            {
                s_instance = (T)FindObjectOfType(typeof(T));
            }

            return s_instance;
        }
    }
}
