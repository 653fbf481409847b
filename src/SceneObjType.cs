/// <summary>
/// Kinds of scene object: Monster, SceneObj or VFX, numbered 0 to 2.
/// </summary>
public enum SceneObjType
{
    Monster,
    SceneObj,
    VFX
}
