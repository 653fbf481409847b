using UnityEngine;

/// <summary>
/// One shared behaviour of type T: the one in the scene, else one made on a new game object that
/// stays across scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<T>();
                if (s_Instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<T>();
                }
            }
            return s_Instance;
        }
    }

    protected virtual void OnDestroy()
    {
        if ((object)s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
