using UnityEngine;

/// <summary>
/// The radius within which flying items reach their character.
/// </summary>
public class FlyItemArea : MonoBehaviour
{
    public float radius;
}
