using UnityEngine;

/// <summary>
/// Base of the fighting characters' AIs: the controlled character, its target, its attack range
/// and the routes the seek states walk.
/// </summary>
public class CharAI : iAI
{
    public CharController m_CharControl;
    public PCController pc;
    protected BetterList<Vector3> vRoute = new BetterList<Vector3>(16);
    protected BetterList<Vector3> tempLong = new BetterList<Vector3>(64);
    protected bool _bPause;
    protected float _AttackRange;

    public IController DefaultTarget;

    public override IController Owner
    {
        get { return m_CharControl; }
    }

    public override float MoveSpeed
    {
        get { return m_CharControl.MoveSpeed; }
    }

    public override IController PrioritySceneObject { get; set; }
    public override IController Target { get; set; }

    public float AttackRange
    {
        get { return _AttackRange; }
        set { _AttackRange = value; }
    }

    /// <summary>
    /// Whether the character fights from range.
    /// </summary>
    public bool IsLongAttacker
    {
        // Its normal attack throws (its poses carry fly items).
        get { return m_CharControl.CharAnimation.HasFlyItem; }
    }

    public virtual void Init()
    {
        m_CharControl = GetComponent<CharController>();
        pc = m_CharControl as PCController;
    }

    public override void Reset()
    {
        Target = null;
        PrioritySceneObject = null;
        vRoute.Clear();
        tempLong.Clear();
        SetAIDirectionVec(Vector3.zero);
    }

    public override void Focus(Vector3 direction)
    {
        m_CharControl.Face = direction;
    }

    public override void SetAIDirectionVec(Vector3 dirVec)
    {
        m_CharControl.movable.AI_DirectionVector = dirVec;
    }

    public override void SetPause(bool value)
    {
        _bPause = value;
        if (value)
        {
            SetAIDirectionVec(Vector3.zero);
        }
    }

    public override void BlockHandle(BlockHandleType type)
    {
        vRoute.Clear();
    }

    /// <summary>
    /// Where to walk to reach the target.
    /// </summary>
    protected Vector3 GetTargetPosition(ref Grid grid)
    {
        return Target.TargetPosition(m_CharControl);
    }

    /// <summary>
    /// Where to walk to reach the object targeted (a building, a treasure or a chest), the place its
    /// FindObject measures to.
    /// </summary>
    protected Vector3 GetDobjectPosition(ref Grid grid)
    {
        return Target.FindTargetPosition(m_CharControl);
    }

    protected Vector3 GetFocusPosition()
    {
        return Target.Position;
    }
}
