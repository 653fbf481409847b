using UnityEngine;

/// <summary>
/// Screen box of a treasure info label: its 2D position and half size (extents), used to keep
/// labels from overlapping.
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
