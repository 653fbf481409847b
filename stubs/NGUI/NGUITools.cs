// Stand-in for NGUI's NGUITools: helpers that add child objects under a parent.
using UnityEngine;

public static class NGUITools
{
    // A new empty child at the parent's origin, on the parent's layer.
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Place(parent, go);
        return go;
    }

    // A clone of the prefab as a child at the parent's origin, on the parent's layer.
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        if (prefab == null)
        {
            return AddChild(parent);
        }
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        Place(parent, go);
        return go;
    }

    // As AddChild(parent, prefab), giving the clone's T (added when the prefab has none).
    public static T AddChild<T>(GameObject parent, GameObject prefab) where T : Component
    {
        GameObject go = AddChild(parent, prefab);
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    private static void Place(GameObject parent, GameObject go)
    {
        if (parent == null)
        {
            return;
        }
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
}
