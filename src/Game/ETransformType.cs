/*
 * CharacterAttribute passes None when it spawns a character's pool effect.
 */
namespace Game
{
    public enum ETransformType
    {
        None,
        Parent,
        AttachTransform
    }
}
