/// <summary>
/// Keys of a lobby character's data dictionary.
/// </summary>
public static class LobbyCharacterKeys
{
    /// <summary>
    /// Each value equals its constant's name, so dictionary entries read as plain field names;
    /// changing a value leaves entries written under the old text unreachable by that key.
    /// </summary>
    public const string ModelName = "ModelName";
    public const string LobbyCharacterType = "LobbyCharacterType";
    public const string PoseID = "PoseID";
    public const string Pos = "Pos";
    public const string Forward = "Forward";
    public const string Scale = "Scale";
    public const string ShapeType = "ShapeType";
    public const string Move = "Move";
    public const string AudioRadius = "AudioRadius";
    public const string SoundFile = "SoundFile";
    public const string HUDPos = "HUDPos";
}
