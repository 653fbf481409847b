/// <summary>
/// The operator a build is published by; None for a build of no operator.
/// </summary>
public enum Operator
{
    None,
    Apple,
}
