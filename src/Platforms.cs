/// <summary>
/// The store a build sells through.
/// </summary>
public enum Platforms
{
    None,
    iOS,
    GooglePlay,
    Hami,
    TWM,
}
