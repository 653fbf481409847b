/// <summary>
/// Names the keys of an exit's layout record that DungeonRoomExit.InitExit and ConnectExit read and
/// ToData writes; Pos, Forward and Scale hold vectors.
/// </summary>
public struct RoomExitDataKey
{
    public static readonly string ExitID = "ExitID";
    public static readonly string TargetRoomID = "TargetRoomID";
    public static readonly string TargetExitID = "TargetExitID";
    public static readonly string ModelName = "ModelName";
    public static readonly string DoorName = "DoorName";
    public static readonly string Pos = "Pos";
    public static readonly string Forward = "Forward";
    public static readonly string Scale = "Scale";
    public static readonly string PoseID = "PoseID";
    public static readonly string ConnectID = "ConnectID";
}
