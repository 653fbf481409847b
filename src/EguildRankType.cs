/// <summary>
/// The "type" of a guild rank purchase sent to the server.
/// </summary>
public enum EguildRankType
{
    Icon,
}
