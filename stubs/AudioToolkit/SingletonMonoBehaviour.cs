// Stand-in for Audio Toolkit's SingletonMonoBehaviour<T>: the one live component of type T, made on first use when no scene holds one.
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Object.FindObjectOfType<T>();
                if (s_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    Object.DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<T>();
                }
            }
            return s_instance;
        }
    }
}
