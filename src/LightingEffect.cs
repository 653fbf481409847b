/*
 * Moves the meshes of one dungeon room between the "Lighting" and "Default" layers by how near
 * they are to the main PC. Init takes each renderer under the room that sits on "Lighting" and
 * puts it on "Default". It sorts them into a small or a large group by the horizontal size of
 * their mesh bounds and stores each group in its own MeshRenderer3DTree. Init must run before
 * DoUpdate or DoUpdateTheFirstTime, as both read the trees. SetUpdate arms LateUpdate, which after
 * a frame skip runs one range search per tree and sets matches to "Lighting" and the rest to
 * "Default".
 */
using UnityEngine;
using System.Collections.Generic;
using MExtensions;

public class LightingEffect : MonoBehaviour
{
	private MeshRenderer3DTree mr3DTree;
	private MeshRenderer3DTree mr3DTreeLarge;
	private DungeonRoom currentRoom;
	
	public int targetCount;
	public int largetTargetCount;
	/// <summary>
	/// Counts SetLayer calls since the last SetTargets or ResetTargets; DoUpdate compares it with
	/// targetCount + largetTargetCount to tell whether every node is already on Lighting.
	/// </summary>
	public int TotalSettedObjectCount;
	/// <summary>
	/// Frame counter for the skip in DoUpdate; a search runs only once it has reached FrameCount.
	/// </summary>
	private int lateUpdateCount = 0;
	
	private bool _isNeedUpdate = false;
	//Settings
	private bool Enable = true;
	private LayerMask setLayer;
	private LayerMask resetLayer;
	/// <summary>
	/// Search radii for the small and large trees; Init only ever raises them to fit the meshes it
	/// finds, never lowers them.
	/// </summary>
	public float Distance = 5f;
	public float largeDistance = 10f;
	/// <summary>
	/// Handed to a tree only when it is first created, as its height floor below the PC.
	/// </summary>
	public float Height = 3f;
	public float largeHeight = 5f;
	private int FrameCount = 3;
	/// <summary>
	/// After SetTargets these hold the trees' own exclude lists, which the next search on that tree
	/// refills.
	/// </summary>
	private List<MeshRendererNode> lastTime = new List<MeshRendererNode>();
	private List<MeshRendererNode> lastTimeLarge = new List<MeshRendererNode>();
	
	public void SetActive(bool yes)
	{
		Enable = yes;
	}
	
	public void Init(DungeonRoom room)
	{
		// The layer indices go into LayerMask fields and are read back with (int), so they hold an
		// index, not a bit mask.
		setLayer = LayerMask.NameToLayer("Lighting");
		resetLayer = LayerMask.NameToLayer("Default");
		
		// Clearing an existing tree also empties the node list it was built from, which is the
		// list a previous Init passed in.
		if (mr3DTree != null)
		{
			mr3DTree.Clear();
		}
		
		if (mr3DTreeLarge != null)
		{
			mr3DTreeLarge.Clear();
		}
			
		List<MeshRendererNode> nodes = new List<MeshRendererNode>();
		List<MeshRendererNode> largeTargets = new List<MeshRendererNode>();
		currentRoom = room;
		Transform root = currentRoom.transform;
		
		int index = 0;
		
		// Each direct child of the room is searched with inactive objects included;
		// GetComponentsInChildren also returns the child's own Transform.
		for (int i = 0; i < root.childCount; ++i)
		{
			Transform roomChild = root.GetChild(i);
			Transform[] children = roomChild.GetComponentsInChildren<Transform>(true);
			for (int j = 0; j < children.Length;j++)
			{
				// Only objects still on Lighting are taken, and each taken renderer is moved to
				// Default below.
				if (children[j].gameObject.layer != LayerMask.NameToLayer("Lighting"))
					continue;
				
				MeshRenderer renderer = children[j].gameObject.GetComponent<MeshRenderer>();
				MeshFilter filter = children[j].gameObject.GetComponent<MeshFilter>();
				
				if (filter != null && renderer != null)
				{
					// Only x and z count: bounds size (8,0,9) with centre at zero give sqrt(64+81)
					// ≈ 12.04, over 6, so the mesh goes to the large group.
					float magni = Magnitude(filter.mesh.bounds.size + filter.mesh.bounds.center);
					if (magni > 6f)
					{
						// A large mesh widens largeDistance only while its size lies between the
						// current value and 20; the 12.04 above raises it from 10 to 12.04, but a
						// size of 25 leaves it alone.
						if (magni > largeDistance && magni < 20f)
						{
							largeDistance = magni;
						}
						
						largeTargets.Add(new MeshRendererNode(renderer,index));
					}
					else
					{
						// Small meshes raise Distance to the largest small size found; a size of 5
						// leaves the default 5 as it is, as the test is strict.
						if (Distance < magni)
						{
							Distance = magni;	
						}
						
						nodes.Add(new MeshRendererNode(renderer,index));
					}
					
					ResetLayer(renderer);
					
					// index runs across both groups, so InstanceID values are unique within one
					// Init call.
					index++;
				}
			}
		}
		
		// A new tree takes Height or largeHeight; an existing tree keeps the height it was created
		// with, as Insert only rebuilds links from the new list.
		if (mr3DTree == null)
		{
			mr3DTree = new MeshRenderer3DTree(nodes,Height);
		}
		else
		{
			mr3DTree.Insert(nodes);	
		}
		
		if (mr3DTreeLarge == null)
		{
			mr3DTreeLarge = new MeshRenderer3DTree(largeTargets,largeHeight);
		}
		else
		{
			mr3DTreeLarge.Insert(largeTargets);	
		}

		targetCount = nodes.Count;
		largetTargetCount = largeTargets.Count;
	}
	
	private float Magnitude(Vector3 vec)
	{
		return new Vector2(vec.x,vec.z).magnitude;
	}
	
	/// <summary>
	/// Runs DoUpdate each frame while armed; DoUpdate disarms once a search has run.
	/// </summary>
	void LateUpdate()
	{
		if (_isNeedUpdate)
		{
			DoUpdate();
		}
	}
	
	/// <summary>
	/// With fast the counter jumps to FrameCount so the next DoUpdate searches at once; otherwise
	/// it resumes where it stood.
	/// </summary>
	public void SetUpdate(bool yes,bool fast)
	{
		_isNeedUpdate = yes;
		if (fast)
		{
			//Frame Skip
			lateUpdateCount = FrameCount;
		}
	}
	
	public void DoUpdate()
	{
		// On these early returns the armed flag stays set, so LateUpdate keeps calling until the
		// room is current again.
		if ((mr3DTree.Count == 0 && mr3DTreeLarge.Count == 0) || currentRoom != TELRIRELMainController.Instance.Dungeon.CurrentRoom)
			return;
		
		// ResetTargets puts every node of both trees on Lighting, and the count comparison keeps
		// that from repeating each frame while disabled.
		if (!Enable)
		{
			//Because Lighting Effect Usually Renders Once, Need To Call The Last Time
			if (TotalSettedObjectCount != targetCount + largetTargetCount)
			{
				ResetTargets();
			}
			return;
		}
		
		// From a count of 0, the next three calls only count up and the fourth searches, with
		// FrameCount 3.
		if (lateUpdateCount < FrameCount)
		{
			lateUpdateCount++;
			return;
		}
		lateUpdateCount = 0;
		// Searching with the visibility check and then disarming gives one search per SetUpdate
		// call.
		SetTargets(true);
		_isNeedUpdate = false;
	}
	
	/// <summary>
	/// Searches at once, with no frame skip and no visibility check, so in-range renderers off
	/// screen are set as well.
	/// </summary>
	public void DoUpdateTheFirstTime()
	{
		SetTargets(false);
	}
	
	/// <summary>
	/// Excluded nodes go to Default first, then in-range ones to Lighting. With check, in-range
	/// renderers that are not visible keep their layer. Nodes in subtrees the search pruned are
	/// excluded too.
	/// </summary>
	private void SetTargets(bool check)
	{
		TotalSettedObjectCount = 0;
		// The PC's y also serves as the height reference: with y 2 and a tree height of 3, a node
		// needs y above -1 even when it lies within Distance.
		Vector3 finalTarget = TELRIRELMainController.Instance.MainPC.transform.position;
		// RangeSearch hands back the tree's own output list, which the next search on that tree
		// refills.
		List<MeshRendererNode> SetList = mr3DTree.RangeSearch(finalTarget,Distance,finalTarget.y);
		lastTime = mr3DTree.GetExclude();
		for (int n = 0; n < lastTime.Count; ++n)
		{
			ResetLayer(lastTime[n]);
		}
		for (int n = 0; n < SetList.Count; ++n)
		{
			if (check)
			{
				if (!SetList[n].mesh.gameObject.renderer.isVisible)
				{
					continue;
				}
			}
			SetLayer(SetList[n]);
		}
		
		List<MeshRendererNode> SetListLarge = mr3DTreeLarge.RangeSearch(finalTarget,largeDistance,finalTarget.y);
		lastTimeLarge = mr3DTreeLarge.GetExclude();
		for (int n = 0; n < lastTimeLarge.Count; ++n)
		{
			ResetLayer(lastTimeLarge[n]);
		}
		for (int n = 0; n < SetListLarge.Count; ++n)
		{
			if (check)
			{
				if (!SetListLarge[n].mesh.gameObject.renderer.isVisible)
				{
					continue;
				}
			}
			SetLayer(SetListLarge[n]);
		}
	}
	
	private void ResetTargets()
	{
		// Afterwards the count equals targetCount + largetTargetCount as long as the trees still
		// hold what Init gave them.
		TotalSettedObjectCount = 0;

		List<MeshRendererNode> nodes = mr3DTree.nodes;
		for (int n = 0; n < nodes.Count; ++n)
		{
			SetLayer(nodes[n]);
		}
		List<MeshRendererNode> nodes1 = mr3DTreeLarge.nodes;
		for (int n = 0; n < nodes1.Count; ++n)
		{
			SetLayer(nodes1[n]);
		}
	}
	
	/// <summary>
	/// Neither ResetLayer overload touches TotalSettedObjectCount; only SetLayer does.
	/// </summary>
	private void ResetLayer(MeshRendererNode node)
	{
		if (node.mesh.gameObject.layer != (int)resetLayer)
		{
			node.mesh.gameObject.layer = (int)resetLayer;
		}
	}
	
	private void ResetLayer(MeshRenderer mRenderer)
	{
		if (mRenderer.gameObject.layer != (int)resetLayer)
		{
			mRenderer.gameObject.layer = (int)resetLayer;
		}
	}
	
	private void SetLayer(MeshRendererNode node)
	{
		if (node.mesh.gameObject.layer != (int)setLayer)
		{
			node.mesh.gameObject.layer = (int)setLayer;
		}
		
		// Counts even when the layer was already Lighting, so the total is the number of nodes put
		// on Lighting in this pass, not the number changed.
		TotalSettedObjectCount++;
	}
}

/// <summary>
/// Position is read once from the transform when the node is built, so the trees do not see later
/// movement.
/// </summary>
public struct MeshRendererNode
{
    /// <summary>
    /// Order is important!
    /// [x,y,z]
    /// </summary>
    public Vector3 position;
    public MeshRenderer mesh;
	public int InstanceID;
    public MeshRendererNode(MeshRenderer Mesh,int id)
    {
        mesh = Mesh;
        position = Mesh.transform.position;
		InstanceID = id;
    }
}

/// <summary>
/// Each child's link on the opposite side points back at its parent: a Right child's Left is the
/// parent. Walks over the tree skip the link equal to the parent so they do not climb back up.
/// </summary>
public class MeshRendererTreeNode
{
    public MeshRendererNode node;
    public MeshRendererTreeNode Up = null;
    public MeshRendererTreeNode Down = null;
    public MeshRendererTreeNode Right = null;
    public MeshRendererTreeNode Left = null;
    public MeshRendererTreeNode Front = null;
    public MeshRendererTreeNode Back = null;

    public MeshRendererTreeNode(MeshRendererNode n) { node = n; }
}

/// <summary>
/// Three-axis search tree whose split axis cycles with depth: the root splits on x, its children on
/// y, the next level on z, then x again. Equal values go Right, Up or Front.
/// </summary>
public class MeshRenderer3DTree
{
	//Compare Area
	private Vector3 comparePos;
	private float compareDistance;
	private float comapreHeight;
	/// <summary>
	/// Height floor: a search keeps only nodes whose y lies above the given height minus this
	/// value.
	/// </summary>
	private float heightDistance = 3f;

	/// <summary>
	/// Both search lists are cleared and reused by each RangeSearch and returned as they are, not
	/// copied.
	/// </summary>
	private List<MeshRendererNode> rangeSearchOutput = new List<MeshRendererNode>();
	
	private List<MeshRendererNode> rangeSearchExclude = new List<MeshRendererNode>();
    public MeshRendererTreeNode root;
    /// <summary>
    /// The same list object passed to the last Insert.
    /// </summary>
    public List<MeshRendererNode> nodes;

    /// <summary>
    /// heightDistance is set after Insert, which does not use it.
    /// </summary>
    public MeshRenderer3DTree(List<MeshRendererNode> ns,float CompareHeight)
    {
        Insert(ns);
		heightDistance = CompareHeight;
    }
	
	public int Count
	{
		get { return nodes.Count; }
	}
	
	public void Clear()
	{
		Destroy();	
	}

    /// <summary>
    /// Builds a fresh tree from ns, with its first element as root; an empty list leaves root null.
    /// Nodes at x 0, 2 and -1 give root x 0, with 2 to its Right and -1 to its Left.
    /// </summary>
    public void Insert(List<MeshRendererNode> ns)
    {
        if (ns.Count > 0)
        {
            root = new MeshRendererTreeNode(ns[0]);
            for (int i = 1; i < ns.Count; i++)
                InsertX(ns[i], root);
        }
        else
            root = null;
        nodes = ns;
    }

    /// <summary>
    /// With root at x 0 and a Right child at (2,0,0), inserting (3,1,0) goes Right, since 3 ≥ 0.
    /// Then, on y in InsertY, it becomes that child's Up, whose Down points back.
    /// </summary>
    private void InsertX(MeshRendererNode data, MeshRendererTreeNode leaf)
    {
		float compareVal = data.position.x - leaf.node.position.x;
        if (compareVal >= 0.0f)
        {
            if (leaf.Right != null)
                InsertY(data, leaf.Right);
            else
            {
                leaf.Right = new MeshRendererTreeNode(data);
                leaf.Right.Left = leaf;
            }
        }
        else
        {
            if (leaf.Left != null)
                InsertY(data, leaf.Left);
            else
            {
                leaf.Left = new MeshRendererTreeNode(data);
                leaf.Left.Right = leaf;
            }
        }
    }

    private void InsertY(MeshRendererNode data, MeshRendererTreeNode leaf)
    {
		float compareVal = data.position.y - leaf.node.position.y;
        if (compareVal >= 0.0f)
        {
            if (leaf.Up != null)
                InsertZ(data, leaf.Up);
            else
            {
                leaf.Up = new MeshRendererTreeNode(data);
                leaf.Up.Down = leaf;
            }
        }
        else
        {
            if (leaf.Down != null)
                InsertZ(data, leaf.Down);
            else
            {
                leaf.Down = new MeshRendererTreeNode(data);
                leaf.Down.Up = leaf;
            }
        }
    }

    private void InsertZ(MeshRendererNode data, MeshRendererTreeNode leaf)
    {
		float compareVal = data.position.z - leaf.node.position.z;
        if (compareVal >= 0.0f)
        {
            if (leaf.Front != null)
                InsertX(data, leaf.Front);
            else
            {
                leaf.Front = new MeshRendererTreeNode(data);
                leaf.Front.Back = leaf;
            }
        }
        else
        {
            if (leaf.Back != null)
                InsertX(data, leaf.Back);
            else
            {
                leaf.Back = new MeshRendererTreeNode(data);
                leaf.Back.Front = leaf;
            }
        }
    }

    /// <summary>
    /// Clearing nodes empties the list handed to Insert, so Count becomes 0.
    /// </summary>
    private void Destroy()
    {
        Destroy(root);
        nodes.Clear();
    }

    private void Destroy(MeshRendererTreeNode leaf)
    {
        if (leaf != null)
        {
            Destroy(leaf.Up, leaf);
            Destroy(leaf.Down, leaf);
            Destroy(leaf.Left, leaf);
            Destroy(leaf.Right, leaf);
            Destroy(leaf.Front, leaf);
            Destroy(leaf.Back, leaf);
            leaf = null;
        }
    }

    private void Destroy(MeshRendererTreeNode leaf, MeshRendererTreeNode parent)
    {
        if (leaf != null)
        {
            if (leaf.Up != parent) Destroy(leaf.Up, leaf);
            if (leaf.Down != parent) Destroy(leaf.Down, leaf);
            if (leaf.Right != parent) Destroy(leaf.Right, leaf);
            if (leaf.Left != parent) Destroy(leaf.Left, leaf);
            if (leaf.Front != parent) Destroy(leaf.Front, leaf);
            if (leaf.Back != parent) Destroy(leaf.Back, leaf);
            leaf = null;
        }
    }
	
	/// <summary>
	/// The query goes into fields that the recursive steps read. An empty tree returns an empty
	/// list and leaves the exclude list empty as well.
	/// </summary>
	public List<MeshRendererNode> RangeSearch(Vector3 position,float distance,float CompareHeight)
	{
		rangeSearchOutput.Clear();
		rangeSearchExclude.Clear();
		
		comparePos = position;
		compareDistance = distance;
		comapreHeight = CompareHeight;
		
		if (root != null)
			RangeSearchX(root,rangeSearchOutput,rangeSearchExclude);
		
		return rangeSearchOutput;
	}
	
	/// <summary>
	/// Valid after RangeSearch: holds the visited nodes that failed the test plus every pruned
	/// subtree.
	/// </summary>
	public List<MeshRendererNode> GetExclude()
	{
		return rangeSearchExclude;
	}
	
	/// <summary>
	/// Adds leaf and everything reachable below it, skipping the link back to parent.
	/// </summary>
	private void ExcludeSubtree(MeshRendererTreeNode leaf, MeshRendererTreeNode parent, List<MeshRendererNode> exclude)
	{
		if (leaf == null)
			return;
		exclude.Add(leaf.node);
		if (leaf.Up != parent) ExcludeSubtree(leaf.Up, leaf, exclude);
		if (leaf.Down != parent) ExcludeSubtree(leaf.Down, leaf, exclude);
		if (leaf.Right != parent) ExcludeSubtree(leaf.Right, leaf, exclude);
		if (leaf.Left != parent) ExcludeSubtree(leaf.Left, leaf, exclude);
		if (leaf.Front != parent) ExcludeSubtree(leaf.Front, leaf, exclude);
		if (leaf.Back != parent) ExcludeSubtree(leaf.Back, leaf, exclude);
	}
	
	/// <summary>
	/// A node passes when its 3D distance is strictly below compareDistance and its y is strictly
	/// above the height floor. With centre (0,0,0), distance 5, height 0 and heightDistance 3,
	/// (3,-2,3) is about 4.69 away with y -2 above -3 and passes. (3,-4,0) is exactly 5 away and is
	/// excluded. Each visited node goes to exactly one of the two lists.
	/// </summary>
	private void RangeSearchX(MeshRendererTreeNode leaf, List<MeshRendererNode> output,List<MeshRendererNode> exclude)
	{
		float dis = Vector3.Distance(leaf.node.position,comparePos);
		if (dis < compareDistance && leaf.node.position.y > comapreHeight - heightDistance)
		{
			output.Add(leaf.node);
		}
		else
		{
			exclude.Add(leaf.node);
		}

		// Left is not searched, and all of it goes to exclude, only when the node lies below min, as
		// all of Left is smaller still: x 10 and distance 5 give min 5, so a node at x 3 prunes its
		// Left. Otherwise both sides are walked.
		float min = comparePos.x - compareDistance;
		float max = comparePos.x + compareDistance;
		if (min < leaf.node.position.x)
		{
			if (leaf.Right != null)
				RangeSearchY(leaf.Right, output,exclude);
			if (leaf.Left != null)
				RangeSearchY(leaf.Left, output,exclude);
		}
		else if (min > leaf.node.position.x)
		{
			if (leaf.Right != null)
				RangeSearchY(leaf.Right, output,exclude);
			ExcludeSubtree(leaf.Left, leaf, exclude);
		}
		else if (max < leaf.node.position.x)
		{
			if (leaf.Left != null)
				RangeSearchY(leaf.Left, output,exclude);
		}
		else
		{
			if (leaf.Right != null)
				RangeSearchY(leaf.Right, output,exclude);
			if (leaf.Left != null)
				RangeSearchY(leaf.Left, output,exclude);
		}
	}
	
	private void RangeSearchY(MeshRendererTreeNode leaf, List<MeshRendererNode> output,List<MeshRendererNode> exclude)
	{
		float dis = Vector3.Distance(leaf.node.position,comparePos);
		if (dis < compareDistance && leaf.node.position.y > comapreHeight - heightDistance)
		{
			output.Add(leaf.node);
		}
		else
		{
			exclude.Add(leaf.node);
		}

		// Same pruning as the x step, on y with Up and Down: PC y 2 and distance 5 give min -3, so
		// a node at y -4 sends its whole Down side to exclude.
		float min = comparePos.y - compareDistance;
		float max = comparePos.y + compareDistance;
		if (min < leaf.node.position.y)
		{
			if (leaf.Up != null)
				RangeSearchZ(leaf.Up, output,exclude);
			if (leaf.Down != null)
				RangeSearchZ(leaf.Down, output,exclude);
		}
		else if (min > leaf.node.position.y)
		{
			if (leaf.Up != null)
				RangeSearchZ(leaf.Up, output,exclude);
			ExcludeSubtree(leaf.Down, leaf, exclude);
		}
		else if (max < leaf.node.position.y)
		{
			if (leaf.Down != null)
				RangeSearchZ(leaf.Down, output,exclude);
		}
		else
		{
			if (leaf.Up != null)
				RangeSearchZ(leaf.Up, output,exclude);
			if (leaf.Down != null)
				RangeSearchZ(leaf.Down, output,exclude);
		}
	}

	private void RangeSearchZ(MeshRendererTreeNode leaf, List<MeshRendererNode> output,List<MeshRendererNode> exclude)
	{
		float dis = Vector3.Distance(leaf.node.position,comparePos);
		if (dis < compareDistance && leaf.node.position.y > comapreHeight - heightDistance)
		{
			output.Add(leaf.node);
		}
		else
		{
			exclude.Add(leaf.node);
		}

		// Same pruning on z with Front and Back; the children are then searched on x again.
		float min = comparePos.z - compareDistance;
		float max = comparePos.z + compareDistance;
		if (min < leaf.node.position.z)
		{
			if (leaf.Front != null)
				RangeSearchX(leaf.Front, output,exclude);
			if (leaf.Back != null)
				RangeSearchX(leaf.Back, output,exclude);
		}
		else if (min > leaf.node.position.z)
		{
			if (leaf.Front != null)
				RangeSearchX(leaf.Front, output,exclude);
			ExcludeSubtree(leaf.Back, leaf, exclude);
		}
		else if (max < leaf.node.position.z)
		{
			if (leaf.Back != null)
				RangeSearchX(leaf.Back, output,exclude);
		}
		else
		{
			if (leaf.Front != null)
				RangeSearchX(leaf.Front, output,exclude);
			if (leaf.Back != null)
				RangeSearchX(leaf.Back, output,exclude);
		}
	}
}
