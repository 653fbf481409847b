using UnityEngine;

/// <summary>
/// Pool of the HUD bar and radar objects (HUDPoolObject) of a battle's characters.
/// </summary>
public class HUDPoolObjectPool : NewObjectPool<HUDPoolObject>
{
}
