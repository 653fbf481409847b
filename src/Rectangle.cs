using System.Collections.Generic;
using MExtensions;
using UnityEngine;

/// <summary>
/// A rectangle on the XZ plane: world x and z map to local x and y, input y is dropped, and output
/// y is 0. Face i runs from vertex i to vertex i + 1 (3 wraps to 0) and has normal m_normals[i].
/// The collision tests depend on this pairing.
/// </summary>
[System.Serializable]
public class Rectangle
{
	/// <summary>
	/// Shared by every instance. GetColliderVertexPositions returns this array itself, so each call
	/// overwrites what an earlier caller got back, and CalcRotatedBox flattens its y values in
	/// place.
	/// </summary>
	private static Vector3[] tempVector = new Vector3[9];
	/// <summary>
	/// Scratch storage for the incident face in RectangleToRectangle. It is shared by all instances
	/// and overwritten by every call.
	/// </summary>
	private static Vector2[] incidentFace = new Vector2[2];

	public struct RectangleKeys
	{
		public static readonly string position = "pos";
		public static readonly string Width = "w";
		public static readonly string Height = "h";
		public static readonly string angle = "a";
	}

	public Dictionary<string, object> ToData()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		DungeonEditor.SaveVector3Data (m_position, RectangleKeys.position, ref data);
		// Width and height are stored as text, while the angle is stored as whatever u.angle
		// holds.
		data.Add (RectangleKeys.Width, Width.ToString());
		data.Add (RectangleKeys.Height, Height.ToString());
		data.Add (RectangleKeys.angle, u.angle);
		return data;
	}

	public void SyncData(Dictionary<string, object> data)
	{
		if (data == null) {
			return;
		}

		// A null dictionary leaves the shape unchanged. A missing key throws from the dictionary
		// indexer, and text that is not a number throws from float.Parse.
		Vector3 pos = DungeonEditor.LoadVector3Data (RectangleKeys.position, data);
		float w = float.Parse (data[RectangleKeys.Width].ToString());
		float h = float.Parse (data[RectangleKeys.Height].ToString());
		float angle = float.Parse(data [RectangleKeys.angle].ToString());
		UpdateValue (pos,w,h,angle);
	}

	//create a copy class
	public Rectangle(Rectangle other)
	{
		// Copies into this instance's own arrays, so the copy shares no vertex or normal storage.
		// recalc keeps its initial true, so world corners are built on first use.
		m_position = other.m_position;
		u = other.u;
		u_transpose = other.u_transpose;
		Width = other.Width;
		Height = other.Height;
		m_vertices[0] = other.m_vertices[0];
		m_vertices[1] = other.m_vertices[1];
		m_vertices[2] = other.m_vertices[2];
		m_vertices[3] = other.m_vertices[3];
		m_normals[0] = other.m_normals[0];
		m_normals[1] = other.m_normals[1];
		m_normals[2] = other.m_normals[2];
		m_normals[3] = other.m_normals[3];
	}

	//Create a 2D rectangle shape with specific z axis angle
	//Note : angle is in term of radian
	public Rectangle(Vector3 position, float w, float h, float angle)
	{
		_Rectangle (position, w, h, angle);
	}

	//Create a 2D rectangle shape with specific angle, use a boxcollider for calculating the exact shape
	public Rectangle(BoxCollider col)
	{
		Vector3 centerPos = col.bounds.center;
		float w = col.size.x;
		float h = col.size.z;
		float angle = col.transform.eulerAngles.y;

		Vector2 euler = new Vector2 (col.transform.eulerAngles.x, col.transform.eulerAngles.z);
		w *= col.transform.lossyScale.x;
		h *= col.transform.lossyScale.z;

		// eulerAngles run from 0 to 360, so a tilt within 5 degrees either side of zero (0 to 5 or
		// 355 to 360) counts as flat.
		bool rotateX = MCalculations.Abs (euler.x) > 5 && MCalculations.Abs (euler.x) < 355;
		bool rotateY = MCalculations.Abs (euler.y) > 5 && MCalculations.Abs (euler.y) < 355;

		if (rotateX || rotateY)
		{
			CalcRotatedBox (col, euler, ref w, ref h, ref angle);
		}

		_Rectangle (centerPos, w, h, angle);
	}

	//Create a 2D rectangle shape with specific angle, use a collider for calculating the exact shape
	public Rectangle(Collider col)
	{
		Vector3 centerPos = col.bounds.center;
		float w = col.bounds.size.x;
		float h = col.bounds.size.z;
		float angle = col.transform.eulerAngles.y;

		_Rectangle (centerPos, w, h, angle);
	}

	//Create a 2D rectangle shape with no angle, use a bound for calculating the exact shape
	public Rectangle(Bounds bound)
	{
		Vector3 centerPos = bound.center;
		float w = bound.size.x;
		float h = bound.size.z;
		float angle = 0;
		_Rectangle (centerPos, w, h, angle);
	}

    protected void _Rectangle(Vector3 position, float w, float h, float angle)
    {
		Width = w; Height = h;
		//allocate memory
		if (m_vertices == null) 	m_vertices = new Vector2[4];
	    if (m_normals == null) 		m_normals = new Vector2[4];
		if (tempVector == null) 	tempVector = new Vector3[9];
		if (incidentFace == null) 	incidentFace = new Vector2[2];
        
		//set vertex points
		m_vertices[0] = new Vector2(-w / 2.0f, -h / 2.0f);
		m_vertices[1] = new Vector2( w / 2.0f, -h / 2.0f);
		m_vertices[2] = new Vector2( w / 2.0f,  h / 2.0f);
		m_vertices[3] = new Vector2(-w / 2.0f,  h / 2.0f);
		
		//calc normals [0]
		if (Mathf.Sign (Height) >= 0f)
		{
			m_normals[0] = new Vector2(0.0f, -1.0f);
			m_normals[2] = new Vector2(0.0f, 1.0f);
		} else {
			m_normals[0] = new Vector2(0.0f, 1.0f);
			m_normals[2] = new Vector2(0.0f, -1.0f);
		}

		
		// Mathf.Sign returns 1 for zero, so a zero size takes the first branch.
		if (Mathf.Sign (Width) >= 0f) {
			m_normals[1] = new Vector2 (1.0f, 0.0f);
	        m_normals[3] = new Vector2 (-1.0f, 0.0f);
		}
		else {
			m_normals[1] = new Vector2 (-1.0f, 0.0f);
	        m_normals[3] = new Vector2 (1.0f, 0.0f);
		}

		//set position and angle
        m_position = new Vector2(position.x, position.z);
		u = new Matrix2x2(angle);
		u_transpose = u.Transpose();
		recalc = true;
	}

    public Vector3 lastTimeInsidePoints = new Vector3(0,100,0);
    protected Vector2[] m_vertices = new Vector2[verticesCount];
	/// <summary>
	/// Dirty flag for the WorldVertices cache. Anything that changes m_position, u or m_vertices
	/// must set it, or WorldVertices keeps returning the previous corners.
	/// </summary>
	private bool recalc = true;
    protected Vector2[] m_normals = new Vector2[verticesCount];  

	public void UpdateValue(Collider col)
	{
		Vector3 centerPos = col.bounds.center;
		float w = col.bounds.size.x;
		float h = col.bounds.size.z;
		float angle = col.transform.eulerAngles.y;

		UpdateValue (centerPos, w, h, angle);
	}

	/// <summary>
	/// Get all vertex of collider relative to world space
	/// </summary>
	/// <returns>The collider vertex positions.</returns>
	/// <param name="col">Col.</param>
    public static Vector3[] GetColliderVertexPositions(BoxCollider col)
    {
        // Corners 0 to 3 sit at +y half size and 4 to 7 at -y, so corner i and corner i + 4 differ
        // only in y. Even indices take +x, and 0, 1, 4 and 5 take +z. Index 8 is the center.
        // CalcRotatedBox relies on this layout.
        var m = col.transform.localToWorldMatrix;
        var halfSize = col.size * .5f;
        var center = col.center;
        tempVector[0] = m.MultiplyPoint3x4(new Vector3(halfSize.x + center.x, halfSize.y + center.y, halfSize.z + center.z));
        tempVector[1] = m.MultiplyPoint3x4(new Vector3(-halfSize.x + center.x, halfSize.y + center.y, halfSize.z + center.z));
        tempVector[2] = m.MultiplyPoint3x4(new Vector3(halfSize.x + center.x, halfSize.y + center.y, -halfSize.z + center.z));
        tempVector[3] = m.MultiplyPoint3x4(new Vector3(-halfSize.x + center.x, halfSize.y + center.y, -halfSize.z + center.z));
        tempVector[4] = m.MultiplyPoint3x4(new Vector3(halfSize.x + center.x, -halfSize.y + center.y, halfSize.z + center.z));
        tempVector[5] = m.MultiplyPoint3x4(new Vector3(-halfSize.x + center.x, -halfSize.y + center.y, halfSize.z + center.z));
        tempVector[6] = m.MultiplyPoint3x4(new Vector3(halfSize.x + center.x, -halfSize.y + center.y, -halfSize.z + center.z));
        tempVector[7] = m.MultiplyPoint3x4(new Vector3(-halfSize.x + center.x, -halfSize.y + center.y, -halfSize.z + center.z));
		tempVector[8] = m.MultiplyPoint3x4(new Vector3(center.x, center.y, center.z));//world center position
        return tempVector;
    }

    /// <summary>
    /// Rebuilds width, height and angle from the box's eight corners flattened onto the XZ plane,
    /// for boxes tilted about x or z. colforward holds the x and z euler angles.
    /// </summary>
    void CalcRotatedBox(BoxCollider col, Vector2 colforward, ref float w, ref float h, ref float angle)
    {
        GetColliderVertexPositions(col);
        var verticesPositions = tempVector;

        var dist = float.NegativeInfinity;

        for (int i = 0, ilength = verticesPositions.Length; i < ilength; i++) verticesPositions[i].y = 0;

        if (colforward.x != 0 && colforward.y != 0 )
        {
            // With tilt on both axes, width becomes the longest distance between any two of the
            // four top corners.
            for (int i = 0; i < 3/*length,  but optimized it*/; i++)
            {
                for (int j = i + 1; j < 4; j++)
                {
                    var distAbB = Vector3.Distance(verticesPositions[i], verticesPositions[j]);
                    if (dist < distAbB) dist = distAbB;
                }
            }

            w = dist;

            dist = float.NegativeInfinity;

            // Height becomes the longest distance from any top corner to any bottom corner.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 4; j < 8; j++)
                {
                    var distAbB = Vector3.Distance(verticesPositions[i], verticesPositions[j]);
                    if (dist < distAbB) dist = distAbB;
                }
            }

            h = dist;

        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                for (int j = 4; j < 8; j++)
                {
                    var distAbB = Vector3.Distance(verticesPositions[i], verticesPositions[j]);
                    if (dist < distAbB) dist = distAbB;
                }
            }

            h = dist;
        }

        //now in terms of rotation calc

        Vector3 a = (verticesPositions[0] - verticesPositions[4]).normalized;
        // a runs from bottom corner 4 to top corner 0, flattened. The angle is measured from +Z in
        // degrees and signed by the x side, so it lies in -180 to 180.
        if (a.x >= 0)
        {
            angle = Vector3.Angle(Vector3.forward, a);
        }
        else
        {
            angle = -Vector3.Angle(Vector3.forward, a);
        }


    }

	public void UpdateValue(Rectangle other)
	{
		recalc = true;
		m_position = other.m_position;
		u = other.u;
		u_transpose = other.u_transpose;
		Width = other.Width;
		Height = other.Height;
		m_vertices[0] = other.m_vertices[0];
		m_vertices[1] = other.m_vertices[1];
		m_vertices[2] = other.m_vertices[2];
		m_vertices[3] = other.m_vertices[3];
		m_normals[0] = other.m_normals[0];
		m_normals[1] = other.m_normals[1];
		m_normals[2] = other.m_normals[2];
		m_normals[3] = other.m_normals[3];
	}
	
	public void UpdateValue(BoxCollider col)
	{
		Vector3 centerPos = col.bounds.center;
		float w = col.size.x;
		float h = col.size.z;
		float angle = col.transform.eulerAngles.y;
		var euler = new Vector2(col.transform.eulerAngles.x, col.transform.eulerAngles.z);
		w *= col.transform.lossyScale.x;
		h *= col.transform.lossyScale.z;

		// As in the BoxCollider constructor, a tilt within 5 degrees either side of zero (0 to 5
		// or 355 to 360) counts as flat.
		if ((MCalculations.Abs(euler.x) > 5 && MCalculations.Abs(euler.x) < 355) || (MCalculations.Abs(euler.y) > 5 && MCalculations.Abs(euler.y) < 355))
		{
			CalcRotatedBox(col, euler, ref w, ref h, ref angle);
		}

		UpdateValue (centerPos, w, h, angle);
	}

	public void UpdateValue(Bounds bound)
	{
        Vector3 centerPos = bound.center;
		float w = bound.size.x;
		float h = bound.size.z;
		float angle = 0;
		UpdateValue (centerPos, w, h, angle);
	}

	public void UpdateValue(Vector3 position, float angle = -1)
	{
		m_position = new Vector2(position.x, position.z);
		// -1 means keep the current rotation, so an angle of exactly -1 cannot be set through this
		// overload. Width and Height stay as they are.
		if (angle != -1) {
			u.Set (angle);
			u_transpose = u.Transpose();
		}
		recalc = true;
	}
	
	public void UpdateValue(Vector3 position, float w, float h, float angle)
    {
		Width = w; Height = h;
        //set vertex points
        m_vertices[0] = new Vector2(-w / 2.0f, -h / 2.0f);
        m_vertices[1] = new Vector2(w / 2.0f, -h / 2.0f);
        m_vertices[2] = new Vector2(w / 2.0f, h / 2.0f);
        m_vertices[3] = new Vector2(-w / 2.0f, h / 2.0f);

        m_normals[0] = new Vector2(0.0f, -1.0f);
        m_normals[1] = new Vector2(1.0f, 0.0f);
        m_normals[2] = new Vector2(0.0f, 1.0f);
        m_normals[3] = new Vector2(-1.0f, 0.0f);
        //set position and angle
        m_position = new Vector2(position.x, position.z);
        u.Set(angle);
		u_transpose = u.Transpose();
		recalc = true;
	}

	Vector3[] verticesTemp;

	/// <summary>
	/// RELATIVE VERTEX  (NOT WORLD)
	/// </summary>
	public Vector3[] Vertices
	{
		get
		{
			// Returns the same array every time, rebuilt on each read, so a held reference also
			// reflects later size changes.
			if (verticesTemp == null || verticesTemp.Length == 0)
			{
				verticesTemp = new Vector3[VerticesCount];
			}

			for (int i = 0, ilength = verticesTemp.Length; i < ilength; i++)
			{
				verticesTemp[i] = new Vector3(m_vertices[i].x, 0.0f, m_vertices[i].y);
			}
			return verticesTemp;
		}
	}

	Vector3[] worldVerticesTemp;

	/// <summary>
	/// WORLD VERTEX
	/// </summary>
	public Vector3[] WorldVertices
	{
		get
		{
			if (worldVerticesTemp == null || worldVerticesTemp.Length == 0)
			{
				worldVerticesTemp = new Vector3[VerticesCount];
			}

			// The array is cached and returned as is, so a caller that writes into it alters the
			// cache until the next change sets recalc again.
			if(recalc){
				recalc = false;
				for (int i = 0, ilength = worldVerticesTemp.Length; i < ilength; i++)
				{

					Vector2 worldVert = u* m_vertices[i] + m_position;
					worldVerticesTemp[i] = new Vector3(worldVert.x, 0.0f, worldVert.y);
				}
			}

			return worldVerticesTemp;
		}
	}

	/// <summary>
	/// WORLD MAX VERTEX
	/// </summary>
	public Vector3 Max
	{
		get
		{
			// All corners have y 0, so Max.y and Min.y are always 0.
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			var worldPnt = WorldVertices;
			for (int i = 0, ilength = WorldVertices.Length; i < ilength; i++)
			{
				if (worldPnt[i].x > max.x) max.x = worldPnt[i].x;
				if (worldPnt[i].y > max.y) max.y = worldPnt[i].y;
				if (worldPnt[i].z > max.z) max.z = worldPnt[i].z;
			}

			return max;
		}
	}

	/// <summary>
	/// WORLD MIN VERTEX
	/// </summary>
	public Vector3 Min
	{
		get
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			var worldPnt = WorldVertices;
			for (int i = 0, ilength = WorldVertices.Length; i < ilength; i++)
			{
				if (worldPnt[i].x < min.x) min.x = worldPnt[i].x;
				if (worldPnt[i].y < min.y) min.y = worldPnt[i].y;
				if (worldPnt[i].z < min.z) min.z = worldPnt[i].z;
			}

			return min;
		}
	}

    public Vector3[] GetWorldVectorOfVerticesToPoint(Vector3 Point)
    {
        // Computed fresh from u and m_vertices rather than from the WorldVertices cache. Point.y
        // is ignored.
        Vector3[] vect = new Vector3[4];
        for (int i = 0, ilength = vect.Length; i < ilength; i++)
        {
            Vector2 worldPoint = u * m_vertices[i] + m_position;
            vect[i] = new Vector3(worldPoint.x - Point.x, 0, worldPoint.y - Point.z);
        }
        return vect;
    }


    //Transform from shape coordinate
	public Vector3 GetShapeWorldPoint(Vector3 vec)
	{
		return ConvertVector2To3( u * new Vector2(vec.x,vec.z) + m_position);
	}

    //Transform to shape coordinate
	public Vector2 GetWorldToShapePoint2D(Vector3 vec)
	{
		// Undoes GetShapeWorldPoint when u_transpose inverts u, as the transpose of a pure
		// rotation does.
		return u_transpose * (new Vector2(vec.x,vec.z) - m_position);
	}

    private Vector3 ConvertVector2To3(Vector2 vec2)
    {
        return new Vector3(vec2.x, 0, vec2.y);
    }

	/// <summary>
	/// RELATIVE NORMALS  (NOT WORLD)
	/// </summary>
	public Vector3[] Normals
	{
		get
		{
			int length = m_normals.Length;
			// Allocates a new array on every read, unlike Vertices.
			Vector3[] normals = new Vector3[length];
			for (int i = 0; i < length; i++)
			{
				normals[i] = new Vector3(m_normals[i].x, 0.0f, m_normals[i].y);
			}
			return normals;
		}
	}

	/// <summary>
	/// WORLD NORMALS
	/// </summary>
	public Vector3[] WorldNormals
	{
		get
		{
			int length = m_normals.Length;
			Vector3[] normals = new Vector3[length];
			for (int i = 0; i < length; i++)
			{
				normals[i] = u.RotateXZ( new Vector3(m_normals[i].x, 0.0f, m_normals[i].y));
			}
			return normals;
		}
	}

	/// <summary>
	/// WORLD NORMALS
	/// </summary>
	public Vector3 GetWorldNormal(int index)
	{
		return u.RotateXZ(new Vector3(m_normals[index].x, 0.0f, m_normals[index].y));
	}	

	/// <summary>
	/// RELATIVE POSITION (NOT WORLD)
	/// </summary>
	public Vector3 Position
	{
		get
		{
			return new Vector3(m_position.x, 0.0f, m_position.y);
		}
	}
	
	/// <summary>
	/// WORLD POSITION
	/// </summary>
	public Vector3 rectWorldPosition
	{
		get { return  Position; }
	}

	private const int verticesCount = 4;
	private const float k_biasRelative = 0.95f;
	private const float k_biasAbsolute = 0.01f;
	public int VerticesCount
	{
		get { return verticesCount; }
	}

	/// <summary>
	/// Assigning Width, Height or u directly rebuilds neither m_vertices nor u_transpose and does
	/// not mark the cached world corners stale. Go through UpdateValue instead.
	/// </summary>
	public float Width;
	public float Height;

	public Matrix2x2 u;
	public Matrix2x2 u_transpose;
	//2D Orientation in Term of Matrix 2x2

	protected Vector2 m_position;//2D Position on Screen

	private bool inAABB(Vector2 pnt2D)
	{
		return MCalculations.Abs(pnt2D.x) <= Width * 0.5f 
			&& MCalculations.Abs(pnt2D.y) <= Height * 0.5f;
	}

	//get support based on normals

	private Vector2 GetSupport(Vector2 dir)
	{
		// Returns the local-space corner furthest along dir. On a tie the lower index wins.
		float bestProjection = float.NegativeInfinity;
		Vector2 bestVertex = Vector2.zero;
		
		for (int i = 0; i < verticesCount; i++)
		{
			Vector2 v = m_vertices[i];
			float projection = Vector2.Dot(v, dir);
            if (projection > bestProjection)
            {
                bestVertex = v;
                bestProjection = projection;
            }
		}
		
		return bestVertex;
	}

	//other rectangle from A to this rectangle
	private static float FindAxisLeastPenetration(out int faceIndex, Rectangle A, Vector2 aWorldLineOrig, Vector2 aWorldLineDst)
	{
		// The endpoints are used as given against A's local normals and vertices, so they must
		// already be in A's local space. For each face, the endpoint lying further against the
		// normal is measured, and the largest distance is returned.
		float bestDistance = float.NegativeInfinity;
		int bestIndex = 0;
		
		for (int i = 0, iCount = A.VerticesCount; i < iCount; i++)
		{
			//Retrieve a face normal from A
			Vector2 worldNormal = A.m_normals[i];

            var longestLine = aWorldLineOrig;
            var distOrig = Vector2.Dot(aWorldLineOrig, -worldNormal);
            var distDst = Vector2.Dot(aWorldLineDst, -worldNormal);
            if (distOrig < distDst) longestLine = aWorldLineDst;

			//retrieve vertex on face from A
			Vector2 v = A.m_vertices[i];

            float d = Vector2.Dot(worldNormal, longestLine - v);

			//store greatest distance
			if (d > bestDistance)
			{
				bestDistance = d;
				bestIndex = i;
			}
		}
		
		faceIndex = bestIndex;
		return bestDistance;
	}

	//other rectangle from A to this rectangle
	private static float FindAxisLeastPenetration(out int faceIndex, Rectangle A, Rectangle B)
	{
		// Returns the largest signed distance from any face of A to B's deepest corner against
		// that face, measured in B's space. Zero or more means that face separates the two.
		// Negative on every face means overlap, and the value closest to zero is the shallowest
		// penetration.
		float bestDistance = float.NegativeInfinity;
		int bestIndex = 0;
		
		for (int i = 0, iCount = A.VerticesCount; i < iCount; i++)
		{
            //Retrieve a face normal from A
			Vector2 n = A.m_normals[i];
			Vector2 worldNormal = A.u * n;
			
			//transform face normal into B's model space
			Matrix2x2 buT = B.u_transpose;
			n = buT * worldNormal;
			
			//retrieve support point from B along -n
			Vector2 s = B.GetSupport(-n);
			
			//retrieve vertex on face from A, transform into B's model space
			Vector2 v = A.m_vertices[i];
			v = A.u * v + A.m_position;
			v -= B.m_position;
			v = buT * v;
			
			//compute penetration distance (in B's model space)
			float d = Vector2.Dot(n, s - v);
			
			//store greatest distance
			if (d > bestDistance)
			{
				bestDistance = d;
				bestIndex = i;
			}
        }
		
		faceIndex = bestIndex;
		return bestDistance;
	}
	
	//other rectangle from A to this rectangle
	private static void FindIncidentFace(Vector2[] v, Rectangle RefSquare, Rectangle IncSquare, int referenceIndex)
	{
		//CALCULATING REFERENCE FACE
		Vector2 referenceNormal = RefSquare.m_normals[referenceIndex];
		
		//calculate normal in inc quad space
		referenceNormal = RefSquare.u * referenceNormal;
		referenceNormal = IncSquare.u_transpose * referenceNormal;
		
		//find most anti-normal face on poly2
		int incidentFace = 0;
		// Picks the IncSquare face whose normal points most against the reference normal, and
		// writes its two corners in world space into v.
		float Projection = float.PositiveInfinity;
		for (int i = 0, iCount = IncSquare.VerticesCount; i < iCount; i++)
		{
			float p = Vector2.Dot(referenceNormal, IncSquare.m_normals[i]);
			if (p < Projection)
			{
				Projection = p;
				incidentFace = i;
			}
		}
		
		//assign face vertices for Incident face
		v[0] =  IncSquare.u * IncSquare.m_vertices[incidentFace] + IncSquare.m_position;
		incidentFace = incidentFace + 1 >= IncSquare.VerticesCount ? 0 : incidentFace + 1;
		v[1] =  IncSquare.u * IncSquare.m_vertices[incidentFace] + IncSquare.m_position;
	}
	
	//clipping incident face
	private static int Clip(Vector2 n, float c, Vector2[] face)
	{
		// Counts the face points with Dot(n, p) <= c, adds one when the two points lie on opposite
		// sides, and returns the total (0 to 2). Callers treat fewer than 2 as no contact. The
		// crossing is at alpha = d1 / (d1 - d2): d1 = -1 and d2 = 3 give 0.25, a quarter of the
		// way from face[0].
		int sp = 0;
		Vector2 dummy = face[0];
		Vector2 lastPoint = face[1];
		
		float d1 = Vector2.Dot(n, face[0]) - c;
		float d2 = Vector2.Dot(n, face[1]) - c;
		
		if (d1 <= 0.0f)
		{
			sp++;
			lastPoint = face[0];
		}
		if (d2 <= 0.0f)
		{
			sp++;
			lastPoint = face[1];
		}
		
		// If the points are on different sides of the plane
		if (d1 * d2 < 0.0f)
		{
			// Push interesection point
			float alpha = d1 / (d1 - d2);
			if (sp == 0)
				dummy = face[0] + alpha * (face[1] - face[0]);
			else if (sp == 1)
				lastPoint = face[0] + alpha * (face[1] - face[0]);
			sp++;
		}
		
		// Assign our new converted values
		face[0] = dummy;
		face[1] = lastPoint;
		
		return sp;
	}
	
	/// <summary>
	/// True when the rectangles overlap on every face axis of both, and the incident face still has
	/// two points after clipping to the reference edge's side planes. A penetration of exactly zero
	/// counts as apart.
	/// </summary>
	public static bool RectangleToRectangle(Rectangle A, Rectangle B)
	{
		int faceA;
		float penetrationA = FindAxisLeastPenetration(out faceA, A, B);
		if(penetrationA >= 0.0f)
			return false;
		
		int faceB;
		float penetrationB = FindAxisLeastPenetration(out faceB, B, A);
		if(penetrationB >= 0.0f)
			return false;
		
		int referenceIndex;
		Rectangle RefSquare, IncSquare;
		
		// Both penetrations are negative here, and A becomes the reference only when it is clearly
		// shallower. Example: penA = -0.5 and penB = -1 give -0.5 >= -0.955, so A is chosen; equal
		// values of -1 give -1 >= -0.96, which is false, so ties pick B.
		if(penetrationA >= penetrationB * k_biasRelative + penetrationA * k_biasAbsolute)
		{
			RefSquare = A;
			IncSquare = B;
			referenceIndex = faceA;
		}
		else
		{
			RefSquare = B;
			IncSquare = A;
			referenceIndex = faceB;
		}
		incidentFace[0] = Vector2.zero;
		incidentFace[1] = Vector2.zero;
		
		FindIncidentFace(incidentFace, RefSquare, IncSquare, referenceIndex);
		
		//v2[] V is here, incident face
		//now do clipping. prepare vertices of reference face
		Vector2 v1 = RefSquare.m_vertices[referenceIndex];
		referenceIndex = referenceIndex + 1 == RefSquare.VerticesCount ? 0 : referenceIndex + 1;
		Vector2 v2 = RefSquare.m_vertices[referenceIndex];
		
		//Transform vertices to world space
		v1 = RefSquare.u * v1 + RefSquare.m_position;
		v2 = RefSquare.u * v2 + RefSquare.m_position;
		
		//Calculate reference face side normal in world space
		Vector2 sidePlaneNormal = (v2 - v1).normalized;
		
		//Orthogonalize
		float refFaceNormal = -Vector2.Dot(sidePlaneNormal, v1);
		// The two side planes pass through v1 and v2 and face outward along the reference edge in
		// opposite directions. For this to hold, v1 must be the vertex at referenceIndex before
		// the wrap.
		float refFaceNormal2 = Vector2.Dot(sidePlaneNormal, v2);
		
		// CLip incident face to reference face side planes
		if(Clip(-sidePlaneNormal, refFaceNormal, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		if(Clip(sidePlaneNormal, refFaceNormal2, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		return true;
	}

	/// <summary>
	/// Same test, and also reports B's world normal for its shallowest face.
	/// </summary>
	public static bool RectangleToRectangle(Rectangle A, Rectangle B, ref Vector3 outNormal)
	{
		int faceA;
		float penetrationA = FindAxisLeastPenetration(out faceA, A, B);
		if(penetrationA >= 0.0f)
			return false;
		
		int faceB;
		float penetrationB = FindAxisLeastPenetration(out faceB, B, A);
		if(penetrationB >= 0.0f)
			return false;
		
		// This is written before clipping, so outNormal can change even when the call then returns
		// false. It is always B's face normal, whichever rectangle becomes the reference.
		outNormal = B.GetWorldNormal (faceB);
		int referenceIndex;
		Rectangle RefSquare, IncSquare;
		
		// Same biased choice as above, so near ties pick B as the reference.
		if(penetrationA >= penetrationB * k_biasRelative + penetrationA * k_biasAbsolute)
		{
			RefSquare = A;
			IncSquare = B;
			referenceIndex = faceA;
		}
		else
		{
			RefSquare = B;
			IncSquare = A;
			referenceIndex = faceB;
		}
		incidentFace[0] = Vector2.zero;
		incidentFace[1] = Vector2.zero;
		
		FindIncidentFace(incidentFace, RefSquare, IncSquare, referenceIndex);
		
		//v2[] V is here, incident face
		//now do clipping. prepare vertices of reference face
		Vector2 v1 = RefSquare.m_vertices[referenceIndex];
		referenceIndex = referenceIndex + 1 == RefSquare.VerticesCount ? 0 : referenceIndex + 1;
		Vector2 v2 = RefSquare.m_vertices[referenceIndex];
		
		//Transform vertices to world space
		v1 = RefSquare.u * v1 + RefSquare.m_position;
		v2 = RefSquare.u * v2 + RefSquare.m_position;
		
		//Calculate reference face side normal in world space
		Vector2 sidePlaneNormal = (v2 - v1).normalized;
		
		//Orthogonalize
		float refFaceNormal = -Vector2.Dot(sidePlaneNormal, v1);
		float refFaceNormal2 = Vector2.Dot(sidePlaneNormal, v2);

		// CLip incident face to reference face side planes
		if(Clip(-sidePlaneNormal, refFaceNormal, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		if(Clip(sidePlaneNormal, refFaceNormal2, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		return true;
	}

	/// <summary>
	/// Same test, and also reports that face as an index into B's normals.
	/// </summary>
	public static bool RectangleToRectangle(Rectangle A, Rectangle B, ref int outNormal)
	{
		int faceA;
		float penetrationA = FindAxisLeastPenetration(out faceA, A, B);
		if(penetrationA >= 0.0f)
			return false;
		
		int faceB;
		float penetrationB = FindAxisLeastPenetration(out faceB, B, A);
		if(penetrationB >= 0.0f)
			return false;
		
		// Holds faceB (0 to 3) and is written even when clipping later rejects the contact.
		outNormal = faceB;
		int referenceIndex;
		Rectangle RefSquare, IncSquare;
		
		// Same biased choice as above, so near ties pick B as the reference.
		if(penetrationA >= penetrationB * k_biasRelative + penetrationA * k_biasAbsolute)
		{
			RefSquare = A;
			IncSquare = B;
			referenceIndex = faceA;
		}
		else
		{
			RefSquare = B;
			IncSquare = A;
			referenceIndex = faceB;
		}
		incidentFace[0] = Vector2.zero;
		incidentFace[1] = Vector2.zero;
		
		FindIncidentFace(incidentFace, RefSquare, IncSquare, referenceIndex);
		
		//v2[] V is here, incident face
		//now do clipping. prepare vertices of reference face
		Vector2 v1 = RefSquare.m_vertices[referenceIndex];
		referenceIndex = referenceIndex + 1 == RefSquare.VerticesCount ? 0 : referenceIndex + 1;
		Vector2 v2 = RefSquare.m_vertices[referenceIndex];
		
		//Transform vertices to world space
		v1 = RefSquare.u * v1 + RefSquare.m_position;
		v2 = RefSquare.u * v2 + RefSquare.m_position;
		
		//Calculate reference face side normal in world space
		Vector2 sidePlaneNormal = (v2 - v1).normalized;
		
		//Orthogonalize
		float refFaceNormal = -Vector2.Dot(sidePlaneNormal, v1);
		float refFaceNormal2 = Vector2.Dot(sidePlaneNormal, v2);

		// CLip incident face to reference face side planes
		if(Clip(-sidePlaneNormal, refFaceNormal, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		if(Clip(sidePlaneNormal, refFaceNormal2, incidentFace) < 2)
			return false;//Due to floating point error, possible to not have required points
		
		return true;
	}

	public static bool RectangleToCircle(Rectangle A, Vector3 circlePos, float circleRadius, ref Vector3 outNormal)
	{
		return CircleToRectangle (circlePos, circleRadius, A, ref outNormal);
	}

    //This is from best to worst.
    //Best is : if circle position is at face normal, then it's the best
    //Worst is : Farther away from end's vertices
	public static bool CircleToRectangle(Vector3 circlePos, float circleRadius, Rectangle B, ref Vector3 outNormal)
	{
		// Reset to the (0, 100, 0) marker on every test. It only changes when the circle center
		// lies inside, and then it holds that center in the rectangle's own space, not in world
		// space.
		B.lastTimeInsidePoints = new Vector3(0, 100, 0);

        Vector2 center = new Vector2(circlePos.x, circlePos.z);
		center = B.u_transpose * (center - B.m_position);
		
		float separation = float.NegativeInfinity;
		int faceNormal = 0;
		
		for (int i = 0; i < B.VerticesCount; i++)
		{
            //space 1
			float s = Vector2.Dot(B.m_normals[i], center - B.m_vertices[i]);
			
			// A face with the center further out than the radius separates the circle and the
			// rectangle.
			if (s > circleRadius)
				return false;
			
			if (s > separation)
			{
				separation = s;
				faceNormal = i;
			}
		}
		
		Vector2 v1 = B.m_vertices[faceNormal];
		
        int secondVertexIndex = faceNormal + 1 < B.VerticesCount ? faceNormal + 1 : 0;
        Vector2 v2 = B.m_vertices[secondVertexIndex];

        // This is set before the corner and face tests below, so it can be written on a call that
        // returns false.
        outNormal = B.GetWorldNormal(faceNormal);
        // The center is inside or within 0.0001 of the boundary, so this counts as contact with
        // the nearest face.
        if (separation < 0.0001f)
        {
            B.lastTimeInsidePoints = new Vector3(center.x, 0, center.y);
            return true;
        }


        // dot1 <= 0 puts the center before v1 along the face, so corner v1 decides; dot2 <= 0 does
        // the same for v2; otherwise the face distance decides. Example: a 2 by 2 square at the
        // origin and a circle at (2, 0, 0) with radius 1.5. Face 1 from (1, -1) to (1, 1)
        // separates by 1, both dots are 2, and 1 <= 1.5 gives contact.
        float dot1 = Vector2.Dot(center - v1, v2 - v1);
		float dot2 = Vector2.Dot(center - v2, v1 - v2);

		if (dot1 <= 0.0f)
		{
			if (DistSqr(center, v1) > circleRadius * circleRadius)
				return false;
		}
		else if (dot2 <= 0.0f)
		{
			if (DistSqr(center, v2) > circleRadius * circleRadius)
				return false;
		}
		else
		{
            Vector3 mN = B.m_normals[faceNormal];
        
			if (Vector2.Dot(center - v1, mN) > circleRadius)
				return false;
		}
		
		return true;
	}
	
	public static bool RectangleToCircle(Rectangle A, Vector3 circlePos, float circleRadius)
	{
		return CircleToRectangle (circlePos, circleRadius, A);
	}
	
	//This is from best to worst.
	//Best is : if circle position is at face normal, then it's the best
	//Worst is : Farther away from end's vertices
	public static bool CircleToRectangle(Vector3 circlePos, float circleRadius, Rectangle B)
	{
		// Same as the overload above, without reporting a normal.
		B.lastTimeInsidePoints = new Vector3(0, 100, 0);
        
		Vector2 center = new Vector2(circlePos.x, circlePos.z);
		center = B.u_transpose * (center - B.m_position);
		
		float separation = float.NegativeInfinity;
		int faceNormal = 0;
		
		for (int i = 0; i < B.VerticesCount; i++)
		{
			//space 1
			float s = Vector2.Dot(B.m_normals[i], center - B.m_vertices[i]);
			
			if (s > circleRadius)
				return false;
			
			if (s > separation)
			{
				separation = s;
				faceNormal = i;
			}
		}

		Vector2 v1 = B.m_vertices[faceNormal];
		
		int secondVertexIndex = faceNormal + 1 < B.VerticesCount ? faceNormal + 1 : 0;
		Vector2 v2 = B.m_vertices[secondVertexIndex];
        
		if (separation < 0.0001f)
		{
			B.lastTimeInsidePoints = new Vector3(center.x, 0, center.y);
			return true;
		}
        
		
		float dot1 = Vector2.Dot(center - v1, v2 - v1);
		float dot2 = Vector2.Dot(center - v2, v1 - v2);
        
		if (dot1 <= 0.0f)
		{
			if (DistSqr(center, v1) > circleRadius * circleRadius)
				return false;
		}
		else if (dot2 <= 0.0f)
		{
			if (DistSqr(center, v2) > circleRadius * circleRadius)
				return false;
		}
		else
		{
			Vector2 mN = B.m_normals[faceNormal];
            
			if (Vector2.Dot(center - v1, mN) > circleRadius)
				return false;
		}
		
		return true;
	}

	/// <summary>
	/// Squared distance, compared against radius squared so no square root is taken.
	/// </summary>
	public static float DistSqr(Vector2 vec,Vector2 vec2) {
		Vector2 n = vec - vec2;
		return Vector2.Dot(n, n);
	}

    /// <summary>
    /// A point up to 0.0001 outside a face still counts as inside.
    /// </summary>
    public static bool PointToRectangle(Vector3 pointPos,Rectangle B)
    {
        Vector2 point = new Vector2(pointPos.x, pointPos.z);
        point = B.u_transpose * (point - B.m_position);

        for (int i = 0; i < B.VerticesCount; i++)
        {
            //space 1
            if (Vector2.Dot(B.m_normals[i], point - B.m_vertices[i]) > 0.0001f)
                return false;
        }

        return true;
    }
    
    /// <summary>
    /// Only crossings of the boundary are detected, so a segment lying wholly inside returns false.
    /// </summary>
    public static bool EdgeIntersectionCheck(Vector3 lineOrigin, Vector3 lineEndPnt, Rectangle rect)
    {
        Vector3[] rectPoints = rect.WorldVertices;

        for (int i = 0, ilength = rectPoints.Length; i < ilength; i++)
        {
            if (LineIntersectionLine(lineOrigin, lineEndPnt, rectPoints[i], (i != ilength - 1) ? rectPoints[i + 1] : rectPoints[0]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reports the first hit in corner order, not the one nearest lineOrigin.
    /// </summary>
    public static bool EdgeIntersectionCheck(Vector3 lineOrigin, Vector3 lineEndPnt, Rectangle rect,ref Vector3 intersectedPnt)
    {

        Vector3[] rectPoints = rect.WorldVertices;

        for (int i = 0, ilength = rectPoints.Length; i < ilength; i++)
        {
            Vector3 recOri = rectPoints[i];
            Vector3 recDst = (i != ilength - 1) ? rectPoints[i + 1] : rectPoints[0];

            if (LineIntersectionLine(lineOrigin, lineEndPnt, recOri,recDst))
            {
                intersectedPnt = getLineIntersectionPoint(lineOrigin, lineEndPnt, recOri, recDst);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Treats both as infinite lines, so rate is not clamped. Parallel lines return Vector3.zero.
    /// Example: (0,0,0) to (2,0,0) against (1,0,-1) to (1,0,1) gives 2 / 4 = 0.5, which is (1, 0,
    /// 0).
    /// </summary>
    public static Vector3 getLineIntersectionPoint(Vector3 origin1, Vector3 end1, Vector3 origin2, Vector3 end2)
    {
        var v = end1 - origin1;

        var v2 = end2 - origin2;
        var v3 = origin2 - origin1;

        var crossSum = CrossProduct(v3, v2);
        var crossProduct = CrossProduct(v, v2);
        
        if (crossProduct == 0) return Vector3.zero;

        var rate = crossSum / crossProduct;

        return origin1 + rate * v;

    }

    /// <summary>
    /// t is the fraction along the first segment and s along the second. Both must lie in 0 to 1
    /// inclusive, so touching at an endpoint counts. Parallel lines are detected only by an exact
    /// zero.
    /// </summary>
    public static bool LineIntersectionLine(Vector3 origin1, Vector3 end1, Vector3 origin2, Vector3 end2)
    {
        //Find the common slope

        var line = end1 - origin1;
        var line2 = end2 - origin2;

        float crossProduct = CrossProduct(line, line2);
        float differenceProduct = CrossProduct(origin2 - origin1, line);

        if (crossProduct == 0 && differenceProduct == 0)
        {
            //we know that they are colinear, which means that one of the 4 points are contained inside the line if we are changing the ref plane first

            if (origin1 == origin2 || origin1 == end2 || end1 == origin2 || end1 == end2)
            {
                return true;
            }


            return ((origin2.x - origin1.x < 0) != (origin2.x - end1.x < 0)) != (end2.x - origin1.x < 0) != (end2.x - end1.x < 0)
                || (((origin2.z - origin1.z < 0) != (origin2.z - end1.z < 0)) != (end2.z - origin1.z < 0) != (end2.z - end1.z < 0));

        }

        if (crossProduct == 0)
        {
            //We know it has to be parallel but not colinear
            return false;
        }

        var s = differenceProduct / crossProduct;
        var t = CrossProduct(origin2 - origin1, line2) / crossProduct;

        return (t >= 0) && ( t <= 1) && ( s >= 0) && ( s <= 1);
    }

    /// <summary>
    /// 2D cross product on the XZ plane, with y ignored. (1,0,0) with (0,0,1) gives 1; swapping the
    /// arguments gives -1.
    /// </summary>
    public static float CrossProduct(Vector3 x, Vector3 y)
    {
        return ((x.x) * (y.z)) - ((x.z) * (y.x));
    }




}
