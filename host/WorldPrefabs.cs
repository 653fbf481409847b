// The fight's world pieces as their prefabs hold them: a dropped coin's or item's model, with the drop
// motion its animation plays by default and the drop_name point its label stands at.
using UnityEngine;

public static class WorldPrefabs
{
    public static void DropModel(GameObject go)
    {
        AnimationClip drop = new AnimationClip();
        drop.name = "drop";
        drop.SetCurve(string.Empty, typeof(Transform), "blank", AnimationCurve.Linear(0f, 0f, 1f, 0f));
        Animation animation = go.GetComponent<Animation>();
        animation.AddClip(drop, "drop");
        animation.clip = drop;
        Prefabs.Build(go, "drop_name").transform.localPosition = new Vector3(0f, 1f, 0f);
    }
}
