/// <summary>
/// What is remembered of a visited room.
/// </summary>
public class RoomCache
{
    public bool K3_Wave_Done;

    public RoomCache(bool waveDone)
    {
        K3_Wave_Done = waveDone;
    }
}
