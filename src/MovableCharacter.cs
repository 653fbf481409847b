using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves a character over the room grid: direction inputs (joystick, AI, scripted), collisions
/// with other shapes, height following and hit recoil.
/// </summary>
public class MovableCharacter
{
    public enum EMoveType
    {
        Normal,
        Block
    }

    /// <summary>
    /// A collision met while moving: the push-back normal and the shape it comes from.
    /// </summary>
    public class CollisionNormal
    {
        public Vector3 normal;
        public CollisionShape shape;
        public Vector3 center;

        public CollisionNormal(Vector3 normal, CollisionShape shape, Vector3 center)
        {
            this.normal = normal;
            this.shape = shape;
            this.center = center;
        }

        public GameObjectType objectType
        {
            get { return shape.gameObjectType; }
        }
    }

    public IController owner;
    public GridSystem gridSystem;
    public AnimationHandlerBase charAnimation;
    public Grid currGrid;
    public EMoveType eMoveType;
    public Vector3 JoystickDirectionVector;
    public Vector3 AI_DirectionVector;
    public Vector3 APControlDirectionVector;
    public List<CollisionNormal> blockNormal = new List<CollisionNormal>();

    /// <summary>
    /// The shake played on the owner while it is hit, and the knock-back still to travel: its
    /// direction, distance left and speed.
    /// </summary>
    public ShakeGameObject shakeObject;
    Vector3 hitDirection;
    float hitDistanceLeft;
    float hitSpeed;

    public MovableCharacter(GridSystem gridSystem, IController owner, AnimationHandlerBase charAnimation)
    {
        Init(gridSystem, owner, charAnimation);
    }

    public void Init(GridSystem gridSystem, IController owner, AnimationHandlerBase charAnimation)
    {
        this.gridSystem = gridSystem;
        this.owner = owner;
        this.charAnimation = charAnimation;
    }

    public Grid grid
    {
        get { return currGrid; }
        set { currGrid = value; }
    }

    public bool GridSystemIsEmpty
    {
        get { return gridSystem == null; }
    }

    public bool IsNull
    {
        get { return owner == null; }
    }

    public Vector3 GetCurrPos
    {
        get { return owner.Position; }
    }

    /// <summary>
    /// The joystick wins over the scripted control, which wins over the AI.
    /// </summary>
    public Vector3 DirectionVector
    {
        get
        {
            if (JoystickDirectionVector != Vector3.zero)
                return JoystickDirectionVector;
            if (APControlDirectionVector != Vector3.zero)
                return APControlDirectionVector;
            return AI_DirectionVector;
        }
    }

    public void ResetDirectionVector()
    {
        JoystickDirectionVector = Vector3.zero;
        AI_DirectionVector = Vector3.zero;
        APControlDirectionVector = Vector3.zero;
    }

    public void AddGridSystem(GridSystem gridSystem)
    {
        this.gridSystem = gridSystem;
    }

    public ControlableCharacter AddController(Camera camera3D, EasyJoystickAdapter joystick)
    {
        return new ControlableCharacter(owner, camera3D, joystick);
    }

    public void AddShakeGameObject(ShakeGameObject shakeObject)
    {
        this.shakeObject = shakeObject;
    }

    public void clone(MovableCharacter other)
    {
        currGrid = other.currGrid;
        eMoveType = other.eMoveType;
        JoystickDirectionVector = other.JoystickDirectionVector;
        AI_DirectionVector = other.AI_DirectionVector;
        APControlDirectionVector = other.APControlDirectionVector;
    }

    /// <summary>
    /// The position lifted onto the height of the cell under it, when that height is known.
    /// </summary>
    public Vector3 ComputeHeight(Vector3 position)
    {
        Grid cell = gridSystem != null ? gridSystem.GetGrid(position) : null;
        if (cell != null && cell.CanCaculateHeight)
        {
            position.y = cell.GridHeight;
        }
        return position;
    }

    /// <summary>
    /// The ground's up vector under the owner, and its height there: the grid's, blended between
    /// the cells that ask for it; off the grid the owner's own height.
    /// </summary>
    public Vector3 HeightCheck(ref float height)
    {
        Vector3 position = owner.Position;
        height = gridSystem != null ? gridSystem.CaculateHeight(position) : position.y;
        return Vector3.up;
    }

    /// <summary>
    /// The owner stands on the ground under it.
    /// </summary>
    public void UpdateHeight()
    {
        float height = 0f;
        Vector3 upVec = HeightCheck(ref height);
        upVec.y = height;
        Move(owner.Position, upVec);
    }

    /// <summary>
    /// Takes the cell under the owner as its cell; off the grid, the start cell is taken.
    /// </summary>
    public void UpdateGrid(Grid startGrid)
    {
        Grid cell = gridSystem != null ? gridSystem.GetGrid(owner.Position) : null;
        currGrid = cell != null ? cell : startGrid;
    }

    public void SetPosition(Vector3 position)
    {
        owner.UnityTransform.position = position;
        if (gridSystem != null)
        {
            Grid cell = gridSystem.GetGrid(position);
            if (cell != null)
            {
                currGrid = cell;
            }
        }
    }

    /// <summary>
    /// Puts the owner at the position, at the height that upVec.y carries (see HeightCheck).
    /// </summary>
    public void Move(Vector3 position, Vector3 upVec)
    {
        position.y = upVec.y;
        SetPosition(position);
    }

    /// <summary>
    /// Takes this frame's step (DirectionVector holds the distance of one frame) at the time's
    /// flow speed. A step off the grid or onto an obstacle is not taken, and the move is Block.
    /// </summary>
    public void UpdateMove(bool isMainPC, float timeFlowSpeed)
    {
        Vector3 step = DirectionVector * timeFlowSpeed;
        if (step == Vector3.zero)
        {
            eMoveType = EMoveType.Normal;
            return;
        }
        Vector3 next = owner.Position + new Vector3(step.x, 0f, step.z);
        if (gridSystem != null && gridSystem.IsObstacle(next))
        {
            eMoveType = EMoveType.Block;
            return;
        }
        eMoveType = EMoveType.Normal;
        next.y = gridSystem != null ? gridSystem.CaculateHeight(next) : next.y;
        SetPosition(next);
    }

    public void DoStopMove()
    {
        ResetDirectionVector();
    }

    public void GotHit(InterActiveInfo info)
    {
        // A hit pushes the owner along the blow for the hit's distance at its knock-back speed.
        Vector3 forward = info.m_vForward;
        forward.y = 0f;
        hitDirection = forward.normalized;
        hitDistanceLeft = hitDirection == Vector3.zero ? 0f : info.m_fDistance;
        hitSpeed = info.m_fHitbackSpeed;
        if (shakeObject != null)
        {
            shakeObject.enabled = true;
        }
    }

    public void UpdateHit(float deltaTime, float timeFlowSpeed)
    {
        if (hitDistanceLeft <= 0f)
            return;
        float distance = Mathf.Min(hitDistanceLeft, hitSpeed * deltaTime * timeFlowSpeed);
        hitDistanceLeft -= distance;
        Vector3 next = owner.Position + hitDirection * distance;
        // The push stops at an obstacle or the grid's edge.
        if (gridSystem != null && (gridSystem.GetGrid(next) == null || gridSystem.IsObstacle(next)))
        {
            hitDistanceLeft = 0f;
            return;
        }
        next.y = gridSystem != null ? gridSystem.CaculateHeight(next) : next.y;
        SetPosition(next);
    }

    /// <summary>
    /// Adds the normal, or replaces the one already held for the same owner.
    /// </summary>
    public static void UpdateContainsOrAddNew(List<CollisionNormal> normals, Transform owner, CollisionNormal normal)
    {
        for (int i = 0; i < normals.Count; ++i)
        {
            if (normals[i].shape != null && normals[i].shape.Owner == owner)
            {
                normals[i] = normal;
                return;
            }
        }
        normals.Add(normal);
    }

    public static void AddCircleTypeBlockNormal(List<CollisionNormal> normals, CollisionNormal normal)
    {
        normals.Add(normal);
    }
}
