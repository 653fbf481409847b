/*
 * Collects attack-range shapes (rectangles, circles and fans) into a list that lasts one frame.
 * Callers go through the lazily created singleton Instance; each Draw call first runs FrameCheck,
 * which empties the list on the first call of a new frame, then adds the shape unless an equal one
 * is already listed. The nested struct holds the shape parameters and the equality test used for
 * that deduplication.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

public class AtkRangeDrawer : MonoBehaviour
{
    private enum DrawType
    {
        None,
        Rect,
        Circle,
        Fan,
    }
    /// <summary>
    /// Which fields matter depends on m_Type: Rect uses verts, Circle uses center and radius, Fan
    /// uses center, up, forward, right, radius and angle.
    /// </summary>
    private struct DrawRangeData
    {
        public DrawType m_Type;
        public Vector3 m_vCenter;
        public Vector3 m_vUp;
        //矩形
        public Vector3[] verts;
        //圆形
        public float m_fRadius;
        //扇形
        public Vector3 m_vForward;
        public Vector3 m_vRight;
        public float m_fAngle;

        public GameObject Owner;
        public bool isCharacter;
        public bool isDoHit;
        public DrawRangeData(DrawType type,
            Vector3 vA, Vector3 vB, Vector3 vC, Vector3 vD,
            bool IsCharacter, bool IsDoHit)
        {
            this.Owner = null;
            this.m_Type = type;
            this.m_vCenter = Vector3.zero;
            this.m_vUp = Vector3.up;
            this.m_vForward = Vector3.forward;
            this.m_vRight = Vector3.right;
            this.m_fAngle = 0;
            this.verts = new Vector3[4];
            this.verts[0] = vA;
            this.verts[1] = vB;
            this.verts[2] = vC;
            this.verts[3] = vD;
            this.isCharacter = IsCharacter;
            this.isDoHit = IsDoHit;
            this.m_fRadius = 0;
        }
        /// <summary>
        /// Circle form: verts stays null, so the rect-only UpdateData overload must not be called
        /// on this data.
        /// </summary>
        public DrawRangeData(GameObject gObj, DrawType type,
            Vector3 center, float Radius, bool IsCharacter, bool IsDoHit)
        {
            this.Owner = gObj;
            this.m_Type = type;
            this.m_vCenter = center;
            this.m_vUp = Vector3.up;
            this.m_fRadius = Radius;
            this.m_vForward = Vector3.forward;
            this.m_vRight = Vector3.right;
            this.m_fAngle = 0;
            this.isCharacter = IsCharacter;
            this.isDoHit = IsDoHit;
            this.verts = null;
        }
        public DrawRangeData(DrawType type,
            Vector3 center, Vector3 forward, Vector3 right, Vector3 up, float Radius, float angle, bool IsCharacter, bool IsDoHit)
        {
            this.Owner = null;
            this.m_Type = type;
            this.m_vCenter = center;
            this.m_vUp = up;
            this.m_fRadius = Radius;
            this.m_vForward = forward;
            this.m_vRight = right;
            this.m_fAngle = angle;
            this.isCharacter = IsCharacter;
            this.isDoHit = IsDoHit;
            this.verts = null;
        }
        /// <summary>
        /// Rect form with an owner and a center, so it can be found by Same(GameObject) and moved
        /// with the rect UpdateData.
        /// </summary>
        public DrawRangeData(GameObject gObj, DrawType type,
            Vector3 center,
            Vector3 vA, Vector3 vB, Vector3 vC, Vector3 vD,
            bool IsCharacter, bool IsDoHit)
        {
            this.Owner = gObj;
            this.m_Type = type;
            this.m_vCenter = center;
            this.m_vUp = Vector3.up;
            this.verts = new Vector3[4];
            this.verts[0] = vA;
            this.verts[1] = vB;
            this.verts[2] = vC;
            this.verts[3] = vD;
            this.isCharacter = IsCharacter;
            this.isDoHit = IsDoHit;
            this.m_fRadius = 0;
            this.m_vForward = Vector3.forward;
            this.m_vRight = Vector3.right;
            this.m_fAngle = 0;
        }
        /// <summary>
        /// Data built without an owner has Owner null, so passing null matches all of them.
        /// </summary>
        public bool Same(GameObject other)
        {
            if (other == this.Owner)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shapes of different types, or of type None, never match. Unity's Vector3 == allows a
        /// tiny tolerance, so nearly equal positions count as the same shape.
        /// </summary>
        public bool Same(DrawRangeData other)
        {
            if(this.m_Type==other.m_Type)
            {
                switch(this.m_Type)
                {
                    case DrawType.Circle:
                        {
                            return this.m_vCenter == other.m_vCenter &&
                                this.m_fRadius == other.m_fRadius;
                        }
                    case DrawType.Fan:
                        {
                            return this.m_vCenter == other.m_vCenter &&
                                this.m_vUp == other.m_vUp &&
                                this.m_fRadius == other.m_fRadius &&
                                this.m_vForward == other.m_vForward &&
                                this.m_vRight == other.m_vRight &&
                                this.m_fAngle == other.m_fAngle;
                        }
                    case DrawType.Rect:
                        {
                            return this.verts[0] == other.verts[0] &&
                                this.verts[1] == other.verts[1] &&
                                this.verts[2] == other.verts[2] &&
                                this.verts[3] == other.verts[3];
                        }
                }
            }
            return false;
        }
        /// <summary>
        /// Writes into the existing verts array, so it needs data from a rect constructor; on
        /// circle or fan data, verts is null and this throws.
        /// </summary>
        public void UpdateData(Vector3 center,
            Vector3 vA, Vector3 vB, Vector3 vC, Vector3 vD,
            bool IsDoHit)
        {
            this.isDoHit = IsDoHit;
            this.m_vCenter = center;
            this.verts[0] = vA;
            this.verts[1] = vB;
            this.verts[2] = vC;
            this.verts[3] = vD;
        }
        public void UpdateData(Vector3 center, float Radius, bool IsDoHit)
        {
            this.isDoHit = IsDoHit;
            this.m_vCenter = center;
            this.m_fRadius = Radius;
        }
    }

    /// <summary>
    /// Frame number the list was last reset for; Time.frameCount is compared against it.
    /// </summary>
    private int frameCount = 0;

    private static AtkRangeDrawer m_Drawer = null;
    /// <summary>
    /// On first access, and again after OnDestroy has cleared the field, a new GameObject carrying
    /// the component is created.
    /// </summary>
    public static AtkRangeDrawer Instance
    {
        get
        {
            if (m_Drawer == null)
            {
                GameObject obj = new GameObject("AtkRangeDrawer");
                m_Drawer = obj.AddComponent<AtkRangeDrawer>();
            }
            return m_Drawer;
        }
    }

    /// <summary>
    /// Shapes for the current frame only, kept without duplicates by Contains.
    /// </summary>
    private List<DrawRangeData> MainPCRange = new List<DrawRangeData>();

    private List<DrawRangeData> m_Objects = new List<DrawRangeData>();
    /// <summary>
    /// Returns the index of the first entry whose Owner is obj, or -1.
    /// </summary>
    public int FindIndexByGameObject(GameObject obj)
    {
        for (int i = 0; i < m_Objects.Count; ++i)
        {
            if (m_Objects[i].Same(obj))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// A linear scan, so adding n shapes in one frame costs on the order of n² comparisons.
    /// </summary>
    private bool Contains(DrawRangeData other)
    {
        for (int i = 0, n = MainPCRange.Count; i < n; ++i)
        {
            if (MainPCRange[i].Same(other))
                return true;
        }
        return false;
    }
    /// <summary>
    /// Shapes added here are flagged as character ranges that have not hit.
    /// </summary>
    public void DrawRect(Vector3 vA, Vector3 vB, Vector3 vC, Vector3 vD)
    {
        FrameCheck();
        DrawRangeData newData = new DrawRangeData(DrawType.Rect, vA, vB, vC, vD, true, false);
        if (!Contains(newData))
            MainPCRange.Add(newData);
    }
    /// <summary>
    /// Calls to this overload are dropped by the compiler unless UNITY_EDITOR is defined. It reads
    /// the first four world vertices of the rectangle.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void DrawRect(Rectangle rect)
    {
        Vector3[] worldVertices = rect.WorldVertices;
        DrawRect(worldVertices[0], worldVertices[1], worldVertices[2], worldVertices[3]);
    }
    public void AddDrawRect(GameObject other, Vector3 vA, Vector3 vB, Vector3 vC, Vector3 vD, Vector3 center, bool IsCharacter, bool IsDoHit)
    { }
    public void AddDrawCircle(GameObject other, float radius, Vector3 center, bool IsCharacter, bool IsDoHit)
    { }
    public void ClearList()
    { }
    /// <summary>
    /// For example, three calls in frame 100 with the same circle leave one entry; the first call
    /// in frame 101 clears it before adding.
    /// </summary>
    private void FrameCheck()
    {
        if (this.frameCount != Time.frameCount)
        {
            this.frameCount = Time.frameCount;
            MainPCRange.Clear();
        }
    }
    public void DrawCircle(Vector3 vCenter, Vector3 vUp, float fRadius)
    {
        FrameCheck();
        // vUp is not stored; circle data keeps the default Vector3.up.
        DrawRangeData newData = new DrawRangeData(null, DrawType.Circle, vCenter, fRadius, true, false);
        if (!Contains(newData))
            MainPCRange.Add(newData);
    }
    public void DrawFan(Vector3 vCenter, Vector3 vForward, Vector3 vUp, float fHalfAngle, float fRadius)
    {
        FrameCheck();
        // m_vRight holds forward turned by minus the half angle around up, which is one edge of
        // the fan, and the full angle is stored; a half angle of 30 gives an edge at −30° and
        // m_fAngle 60.
        DrawRangeData newData = new DrawRangeData(DrawType.Fan,
            vCenter, vForward,
            (Quaternion.AngleAxis(-fHalfAngle, vUp) * vForward),
            vUp, fRadius, fHalfAngle * 2f, true, false);
        if (!Contains(newData))
            MainPCRange.Add(newData);
    }
    private void OnDestroy()
    {
        // Clearing the static field lets the next Instance access build a fresh drawer.
        m_Drawer = null;
        MainPCRange.Clear();
        MRelease.ClearAllObjectPoint(this);
    }
}
