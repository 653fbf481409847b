using UnityEngine;

/// <summary>
/// This class is used in editor to show the setting for trap.
/// Different kind of data, can be combined together.
/// If this trap is using another type trap interface, by SetData(),
/// the components can be used seamlessly.
/// </summary>
public class TrapInterface : MonoBehaviour
{
    public int canBeAttackIndex;
    public bool canBeAttack = false;
    public int monsterID;
    public CampType camp;
    public TrapController.EAttackMode eAttackMode;
    public float delayTime;
    public int atkCount = 0;
    public float perTime;

    /// <summary>
    /// Copies every setting from the DungeonTrap and then destroys that component. Unity defers
    /// Destroy to the end of the frame, but callers should not use dungeonTrap after this call.
    /// </summary>
    public void SetData(DungeonTrap dungeonTrap)
    {
        this.canBeAttackIndex = dungeonTrap.canBeAttackIndex;
        this.canBeAttack = dungeonTrap.canBeAttack;
        this.monsterID = dungeonTrap.monsterID;
        this.camp = dungeonTrap.camp;
        this.eAttackMode = dungeonTrap.eAttackMode;
        this.delayTime = dungeonTrap.delayTime;
        this.atkCount = dungeonTrap.atkCount;
        this.perTime = dungeonTrap.perTime;
        Destroy(dungeonTrap);
    }
}
