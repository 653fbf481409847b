using UnityEngine;

/// <summary>
/// A trap or tower in a room: attacks what enters its trigger box, and in ARAM stands as a
/// building that can be attacked.
/// </summary>
public class TrapController : DObjectController
{
    public enum EAttackMode
    {
    }

    public int canBeAttackIndex;
    public Bounds triggerBox;

    /// <summary>
    /// The trap's trigger: the first BoxCollider marked as trigger under go, or null.
    /// </summary>
    public static BoxCollider GetTriggerBox(GameObject go)
    {
        BoxCollider[] boxes = go.GetComponentsInChildren<BoxCollider>(true);
        for (int i = 0; i < boxes.Length; ++i)
        {
            if (boxes[i].isTrigger)
                return boxes[i];
        }
        return null;
    }

    /// <summary>
    /// Makes the remote character the networked copy of this building.
    /// </summary>
    public static void SetBuilding(CharAnimation charAnimation, NetworkRemoteCharacter remote)
    {
        // The building's footprint stands for the remote character on the grid, so that the two
        // don't block each other apart.
        TrapController trap = charAnimation.GetComponentInParent<TrapController>();
        if (trap != null)
        {
            trap.networking = remote;
            remote.SetCollisionShape(trap.Shape);
        }
    }
}
