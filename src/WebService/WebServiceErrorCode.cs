/// <summary>
/// The "errorcode" values of game-server replies the client tells apart.
/// </summary>
public enum WebServiceErrorCode
{
    NET_ERRCODE_TABLE_NOT_FOUND = 1001,
    NET_ERRCODE_NOT_ENOUGH_GEM = 1002,
}
