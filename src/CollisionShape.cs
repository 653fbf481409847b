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
        CreateRectangle(AABB.center, AABB.size.x, AABB.size.z, collider.transform.eulerAngles.y);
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
        // The cells the footprint now covers hold it; those it left let it go. Their grid vertices
        // are the points a unit paths to on the footprint.
        GridsOutShape.Clear();
        GridsOutShape.AddRange(GridsInShape);
        GridsInShape.Clear();
        gridSystem.GetGrids(this, GridsInShape);
        for (int i = 0; i < GridsOutShape.Count; i++)
        {
            if (!GridsInShape.Contains(GridsOutShape[i]))
                GridsOutShape[i].RemoveFromContains(this);
        }
        for (int i = 0; i < GridsInShape.Count; i++)
        {
            GridsInShape[i].UpdateContains(this);
        }
        VerticesInShape = _GridVerticesInShape().ConvertAll(v => v.Position);
    }

    // The grid vertices of the cells in the shape, each once.
    List<GridVertex> _GridVerticesInShape()
    {
        List<GridVertex> vertices = new List<GridVertex>();
        for (int i = 0; i < GridsInShape.Count; i++)
        {
            GridsInShape[i].CollectVertices(vertices);
        }
        return vertices;
    }

    public void CreateRectangle(Vector3 position, float width, float height, float angle)
    {
        Rectangle = new Rectangle(position, width, height, angle);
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
        if (Rectangle == null)
            CreateRectangle(position, width, height, angle);
        else
            Rectangle.UpdateValue(position, width, height, angle);
        AABB = new Bounds(position, new Vector3(Mathf.Max(width, Radius * 2f), 0f, Mathf.Max(height, Radius * 2f)));
    }

    public void UpdateShapeToRect(Vector3 position, float width, float height, float angle)
    {
        UpdateShape(position, width, height, angle);
    }

    public bool intersection(CollisionShape other)
    {
        Vector3 normal = Vector3.zero;
        if (shapeType == ShapeTypes.Box && other.shapeType == ShapeTypes.Box)
            return Rectangle.RectangleToRectangle(Rectangle, other.Rectangle);
        if (shapeType == ShapeTypes.Box)
            return Rectangle.RectangleToCircle(Rectangle, other.Owner.position, other.Radius, ref normal);
        if (other.shapeType == ShapeTypes.Box)
            return Rectangle.CircleToRectangle(Owner.position, Radius, other.Rectangle, ref normal);
        return MathFormula.SqrMagnitude2D(Owner.position, other.Owner.position) < (Radius + other.Radius) * (Radius + other.Radius);
    }

    public bool intersection(Vector3 from, Vector3 to, ref Vector3 hitPos)
    {
        if (shapeType == ShapeTypes.Box)
            return Rectangle.EdgeIntersectionCheck(from, to, Rectangle, ref hitPos);
        // The point of the segment nearest the circle's centre; the segment crosses the circle half
        // a chord before the line's nearest point (after it, when from stands inside).
        Vector3 center = Owner.position;
        Vector3 segment = new Vector3(to.x - from.x, 0f, to.z - from.z);
        float t = segment.sqrMagnitude > 0f ? Vector3.Dot(new Vector3(center.x - from.x, 0f, center.z - from.z), segment) / segment.sqrMagnitude : 0f;
        Vector3 nearest = from + (to - from) * Mathf.Clamp01(t);
        if (MathFormula.SqrMagnitude2D(nearest, center) > Radius * Radius)
            return false;
        Vector3 lineNearest = from + (to - from) * t;
        float halfChord = segment.sqrMagnitude > 0f ? Mathf.Sqrt(Mathf.Max(0f, Radius * Radius - MathFormula.SqrMagnitude2D(lineNearest, center))) / segment.magnitude : 0f;
        hitPos = from + (to - from) * Mathf.Clamp01(MathFormula.SqrMagnitude2D(from, center) > Radius * Radius ? t - halfChord : t + halfChord);
        return true;
    }

    public Vector3 FindNormalToCurrentZone()
    {
        // From the footprint's centre toward the cells round it that lie in the current zone.
        Vector3 center = shapeType == ShapeTypes.Box && Rectangle != null ? Rectangle.Position : Owner.position;
        Vector3 normal = Vector3.zero;
        for (int i = 0; i < GridsInShape.Count; i++)
        {
            Grid[] neighbours = GridsInShape[i].Neighbours;
            for (int j = 0; neighbours != null && j < neighbours.Length; j++)
            {
                if (neighbours[j] != null && neighbours[j].IsCurrentZone && !GridsInShape.Contains(neighbours[j]))
                {
                    normal += new Vector3(neighbours[j].Bound.center.x - center.x, 0f, neighbours[j].Bound.center.z - center.z);
                }
            }
        }
        return normal.normalized;
    }

    /// <summary>
    /// The collision normal corrected for this shape (pushing out of the current zone only).
    /// </summary>
    public Vector3 NormalCheck(Vector3 normal)
    {
        Vector3 toZone = FindNormalToCurrentZone();
        return Vector3.Dot(normal, toZone) < 0f ? -normal : normal;
    }

    /// <summary>
    /// The shape stands on the grid vertices of its cells: each vertex it overlaps takes it into its
    /// block and its edges' block.
    /// </summary>
    public void SetGridEdgeBlock()
    {
        List<GridVertex> vertices = _GridVerticesInShape();
        for (int i = 0; i < vertices.Count; i++)
        {
            vertices[i].AddShape(this);
        }
    }

    /// <summary>
    /// After the shape moved, changed its kind or left the grid, the vertices it touched work out
    /// their block anew (those whose cells no longer hold it let it go), and so do its cells.
    /// </summary>
    public void ResetCalcEdgeBlock()
    {
        for (int i = touchedGridVertices.Count - 1; i >= 0; i--)
        {
            GridVertex vertex = touchedGridVertices[i];
            if (!System.Array.Exists(vertex.m_grids, g => g != null && g.m_Shapes.Contains(this)))
            {
                vertex.Remove(this);
                touchedGridVertices.RemoveAt(i);
            }
            vertex.UpdateEdgeBlock();
        }
        for (int i = 0; i < GridsInShape.Count; i++)
        {
            GridsInShape[i].RecalcEdgeBlock();
        }
    }

    public Dictionary<string, object> ToData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("type", (int)shapeType);
        data.Add("radius", Radius.ToString());
        if (Rectangle != null)
            data.Add("rect", Rectangle.ToData());
        return data;
    }

    public void SyncData(Dictionary<string, object> data)
    {
        shapeType = (ShapeTypes)System.Convert.ToInt32(data["type"]);
        Radius = float.Parse(data["radius"].ToString());
        if (data.ContainsKey("rect"))
        {
            if (Rectangle == null)
                Rectangle = new Rectangle(Vector3.zero, 0f, 0f, 0f);
            Rectangle.SyncData(data["rect"] as Dictionary<string, object>);
        }
    }
}
