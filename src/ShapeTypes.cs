/// <summary>
/// Shape kinds, Circle or Box; Circle is 0 and so the default.
/// </summary>
public enum ShapeTypes
{
    Circle,
    Box
}
