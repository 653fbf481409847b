using UnityEngine;

/// <summary>
/// Base of every character AI: its owner, its target, and the inputs the character and the states
/// give it.
/// </summary>
public abstract class iAI : MonoBehaviour
{
    public enum BlockHandleType
    {
        SceneObject,
        DObject
    }

    public abstract IController Owner { get; }
    public abstract float MoveSpeed { get; }
    public abstract IController PrioritySceneObject { get; set; }
    public abstract IController Target { get; set; }

    public abstract void Reset();
    public abstract void Focus(Vector3 direction);
    public abstract void SetAIDirectionVec(Vector3 dirVec);
    public abstract void SetPause(bool value);
    public abstract void BlockHandle(BlockHandleType type);

    /// <summary>
    /// Called on each NextMotion event of the owner's animation.
    /// </summary>
    public virtual void OnEventNextMotion()
    {
    }

    /// <summary>
    /// An attack is coming; AIs that dodge keep the warning.
    /// </summary>
    public virtual void AddWarningData(ref AIWarning.Data warningData)
    {
    }
}
