using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // The lookup is cached after the first call. With none in the scene, a new object
            // holding T is made, so Instance never returns null.
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;
                // If we didnt find the object in the scene, we create one.
                if (instance == null)
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
