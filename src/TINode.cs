using UnityEngine;

/// <summary>
/// A treasure info label's screen box: its position and half size.
/// </summary>
public class TINode
{
    public Vector3 position;
    public Vector3 extents;

    public TINode(Vector3 position, Vector3 size)
    {
        this.position = position;
        SetSize(size);
    }

    public void SetSize(Vector3 size)
    {
        extents = size * 0.5f;
    }
}
