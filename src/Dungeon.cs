using UnityEngine;

/// <summary>
/// Short keys of a room object's record. Saved data uses these exact strings, so changing one stops
/// existing records from loading.
/// </summary>
public struct DungeonRoomObjectDataKey
{
    public static readonly string BelongToRoomID = "BRID";
    public static readonly string objectType = "Otp";
    public static readonly string ObjectID = "OID";
    public static readonly string Position = "Pos";
    public static readonly string Rotation = "Rot";
    public static readonly string Scale = "sca";
    public static readonly string GoldAmount = "GA";
    public static readonly string HealPercent = "HP";
    public static readonly string IsOpened = "Opd";
    public static readonly string IsInGame = "IG";
    public static readonly string IsCanInterAct = "CI";
    public static readonly string Camp = "CAMP";
    public static readonly string DropSoundName = "DSN";
    public static readonly string QualitySoundName = "QSN";
    public static readonly string PickSoundName = "PSN";

    public static readonly Quaternion DefaultRot = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Matches the zero default of scale, so an unset scale is left out on save.
    /// </summary>
    public static readonly Vector3 DefaultSca = Vector3.zero;
}

public struct DungeonTrapDataKey
{
    /// <summary>
    /// Saved records use these strings exactly as written.
    /// </summary>
    public static readonly string CanBeAttackIndex = "CanBeAttackaIndex";
    public static readonly string CanBeAttack = "CanBeAttacka";

    public static readonly string MonsterID = "MonsterID";
    public static readonly string Camp = "Camp";
    public static readonly string AttackMode = "AttackMode";
    public static readonly string DelayTime = "DelayTime";
    public static readonly string AtkCount = "atkCount";
    public static readonly string perTime = "PerTime";
    public static readonly string BoxColliderCenter = "BoxColliderCenter";
    public static readonly string BoxColliderSize = "BoxColliderSize";
}
