using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The footprint of an object on the room grid (a circle or a box): the cells and grid vertices
/// it covers, and the tests between footprints.
/// </summary>
public class CollisionShape : MonoBehaviour
{
    public ShapeTypes shapeType;
    public GameObjectType gameObjectType;
    public Transform Owner;
    public IController m_Ctrl;
    public Collider m_collider;
    public float Radius;
    public Bounds AABB;
    public Rectangle Rectangle;
    public List<Grid> GridsInShape = new List<Grid>();
    public List<Grid> GridsOutShape = new List<Grid>();
    public List<Vector3> VerticesInShape = new List<Vector3>();
    public List<GridVertex> touchedGridVertices = new List<GridVertex>();

    public int GridsInShapeCount { get { return GridsInShape.Count; } }
    public int VerticesInShapeCount { get { return VerticesInShape.Count; } }
    public int TouchedGridVerticesCount { get { return touchedGridVertices.Count; } }

    /// <summary>
    /// Whether shapes of this type block movement. Doors count only when asked for.
    /// </summary>
    public static bool HaveCollision(GameObjectType type, bool includeDoor = true)
    {
        // Colliding kinds are numbered 0 to 9, the kinds that let things through from 10 on.
        if (type < GameObjectType.SceneObjects || (int)type >= (int)GameObjectType.DObjectNoCollision)
            return false;
        return includeDoor || type != GameObjectType.ClosedDoor;
    }

    /// <summary>
    /// The controller's footprint: a circle of its collider radius, or a box of its collider.
    /// </summary>
    public void Init(IController ctrl, ShapeTypes type, GameObjectType objectType)
    {
        m_Ctrl = ctrl;
        if (type == ShapeTypes.Box)
        {
            Init(ctrl.GetComponent<BoxCollider>(), objectType);
        }
        else
        {
            Init(ctrl.UnityTransform, ctrl.ColliderRadius, objectType);
        }
    }

    /// <summary>
    /// A box footprint: the collider's bounds, lying on the floor.
    /// </summary>
    public void Init(BoxCollider collider, GameObjectType objectType)
    {
        shapeType = ShapeTypes.Box;
        gameObjectType = objectType;
        m_collider = collider;
        Owner = collider.transform;
        AABB = collider.bounds;
        Radius = Mathf.Max(AABB.extents.x, AABB.extents.z);
    }

    /// <summary>
    /// A circle footprint of the radius around the owner.
    /// </summary>
    public void Init(Transform owner, float radius, GameObjectType objectType)
    {
        shapeType = ShapeTypes.Circle;
        gameObjectType = objectType;
        Owner = owner;
        Radius = radius;
        AABB = new Bounds(owner.position, new Vector3(radius * 2f, 0f, radius * 2f));
    }

    public void SetController(IController ctrl)
    {
        m_Ctrl = ctrl;
    }

    public void InitGrids(GridSystem gridSystem)
    {
        throw new System.NotImplementedException();
    }

    public void CreateRectangle(Vector3 position, float width, float height, float angle)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The footprint moves with its owner to the position.
    /// </summary>
    public void UpdateShape(Vector3 position)
    {
        AABB.center = position;
    }

    public void UpdateShape(Vector3 position, float width, float height, float angle)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateShapeToRect(Vector3 position, float width, float height, float angle)
    {
        throw new System.NotImplementedException();
    }

    public bool intersection(CollisionShape other)
    {
        throw new System.NotImplementedException();
    }

    public bool intersection(Vector3 from, Vector3 to, ref Vector3 hitPos)
    {
        throw new System.NotImplementedException();
    }

    public Vector3 FindNormalToCurrentZone()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The collision normal corrected for this shape (pushing out of the current zone only).
    /// </summary>
    public Vector3 NormalCheck(Vector3 normal)
    {
        throw new System.NotImplementedException();
    }

    public void SetGridEdgeBlock()
    {
        throw new System.NotImplementedException();
    }

    public void ResetCalcEdgeBlock()
    {
        throw new System.NotImplementedException();
    }

    public Dictionary<string, object> ToData()
    {
        throw new System.NotImplementedException();
    }

    public void SyncData(Dictionary<string, object> data)
    {
        throw new System.NotImplementedException();
    }
}
