/// <summary>
/// What a request does when its connection fails.
/// </summary>
public enum ReconnectType
{
    None,
    ReconnectWithUI,
}
