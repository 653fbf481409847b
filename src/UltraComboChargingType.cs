/// <summary>
/// Six charging kinds, numbered 0 to 5 in the order listed.
/// </summary>
public enum UltraComboChargingType
{
    NormalAttack,
    DoHit,
    MPCost,
    HealBall,
    MissionCompleted,
    ClearRoomChargingMP
}
