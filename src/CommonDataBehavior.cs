/*
 * Lazy singleton: the first access creates a GameObject holding the component, and OnDestroy
 * clears the reference so the next access creates a new one.
 */
using UnityEngine;

public class CommonDataBehavior : MonoBehaviour
{
    private static CommonDataBehavior _instance = null;
    public static CommonDataBehavior Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("CommonDataBehavior", typeof(CommonDataBehavior)).GetComponent<CommonDataBehavior>();
            }
            return _instance;
        }
    }
    void OnDestroy()
    {
        _instance = null;
    }
}
