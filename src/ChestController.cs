using UnityEngine;

/// <summary>
/// A chest in a room: a scene object that is opened instead of broken, with a radar mark.
/// </summary>
public class ChestController : DObjectController
{
    public string ChestType;
    public bool isOpening;

    public Vector3 Radar2DPosition
    {
        get { throw new System.NotImplementedException(); }
    }

    public void ChangeRadarTexture(int index)
    {
        throw new System.NotImplementedException();
    }

    public void UnselectChest(bool hideDialog)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Drops the chest into the room once its round is cleared.
    /// </summary>
    public void ChestIn()
    {
        throw new System.NotImplementedException();
    }
}
