/*
 * Keeps the string keys for dungeon data fields in one place, so every reader and writer spells
 * them the same. The struct holds only static fields and is never instantiated here.
 */
using UnityEngine;

public struct DungeonDataKey
{
    /// <summary>
    /// Because these are static readonly rather than const, other assemblies read the values at run
    /// time instead of copying them in when they compile.
    /// </summary>
    public static readonly string DungeonID = "DungeonID";
    public static readonly string Rooms = "Rooms";
    public static readonly string Exits = "Exits";
    public static readonly string Pos = "Pos";
    public static readonly string Forward = "Forward";
    public static readonly string Scale = "Scale";
    public static readonly string StartRoom = "StartRoom";
    public static readonly string StartExitID = "StartExitID";
    public static readonly string EndRoom = "EndRoom";
    public static readonly string EndExitID = "EndExitID";
    public static readonly string RenderSetting = "RenderSetting";
    public static readonly string LevelID = "LevelID";
    public static readonly string Rounds = "Rounds";
    public static readonly string DObjectCount = "DObjectCount";
    public static readonly string Objects = "Objects";
}
