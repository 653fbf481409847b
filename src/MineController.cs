/*
 * A scene mine that other controllers can target and hit. Each hit plays a sound and turns damage
 * into a change of the occupation value on the current Mine fighting behavior. It then shows a hit
 * effect tinted with the last display rate. Init must run before the rest: it builds and registers
 * the box collision shape, sets up attributes, collects child color controls, stores the
 * conversion rate and loads sound lists keyed by the model name. Targeting uses the shape's
 * intersection with the attacker-to-mine line, falling back to the nearest usable shape vertex.
 */
using UnityEngine;
using static CharMaker;
using System.Collections.Generic;

public class MineController:IController
{
	public RandomString DeadSound;
	public RandomString HitSound;
	
	public string ModelName = string.Empty;
	int conversionRate;

	MineColorControl[] mineColorControls;

	/// <summary>
	/// Shared result of target searches: passed by ref to Shape.intersection and overwritten by
	/// pathFindPosition, so it keeps the last point found.
	/// </summary>
	Vector3 pathPos = TELRIRELMainController.OutPosition;
	CharacterAttribute _CharAttr;
	CollisionShape _Shape;
	
	/// <summary>
	/// Last rate given to ColorControl, reused to tint each new hit effect.
	/// </summary>
	float displayRate = 0.5f;
	
	#region IController implementation
	public override Grid GetPathFindNearsetGrid (Grid from)
	{
		return _GetPathFindNearsetGrid (from, Shape.GridsInShape, Shape.GridsOutShape);
	}
	
	/// <summary>
	/// Returns the shape vertex nearest the controller in 2D, skipping vertices with no grid or a
	/// grid outside the current zone. A null controller falls back to the main PC. If that is also
	/// null, or the shape has no vertices, it returns its own position and leaves pathPos
	/// unchanged.
	/// </summary>
	private Vector3 pathFindPosition(IController CurrentCtrl)
	{
		if (CurrentCtrl == null) 
		{
			CurrentCtrl = Scene3D.Scene3DInstance.MainPCCtrl;
		}
		
		if (CurrentCtrl == null) return UnityTransform.position;
		
		if (Shape.VerticesInShapeCount == 0) return UnityTransform.position;
		
		// Squared distances are compared, which keeps the same order as real distances without a
		// square root; with squared distances 9 and 4 the second vertex wins.
		float distanceRecord = float.PositiveInfinity;
		int pathVerticesIndex = -1;
		
		Vector3 charCtrlPos = CurrentCtrl.Position;
		
		List<Vector3> vertices = Shape.VerticesInShape;
		Vector3 findPathPos = Vector3.zero;
		
		GridSystem grids = Scene3D.Scene3DInstance.GridSystem;
		
		//find 
		for (int i = 0, max = vertices.Count; i < max; i++)
		{
			Vector3 oneVertex = vertices[i];
			Grid grid = grids.GetGrid(oneVertex);
			if (grid == null || !grid.IsCurrentZone) continue;
			
			float distance = MathFormula.SqrMagnitude2D(charCtrlPos, oneVertex);
			if (distance < distanceRecord)
			{
				pathVerticesIndex = i;
				distanceRecord = distance;
				findPathPos = oneVertex;
			}
		}
		
		// Index still -1 means every vertex was skipped, so the mine's own position is used.
		if (pathVerticesIndex != -1)
		{
			pathPos = findPathPos;
		}
		else
		{
			pathPos = _UnityTransform.position;
		}
		
		return pathPos;
	}
	
	public override Vector3 FindTargetPosition (IController CurrentCtrl)
	{
		Vector3 senderPos = CurrentCtrl.Position;
		Vector3 receiverPos = this.Position;
		// When the line from attacker to mine crosses the shape, that crossing point is the
		// target; otherwise the nearest-vertex search decides.
		if (Shape.intersection(senderPos, receiverPos, ref pathPos))
		{
			return pathPos;
		}
		else
		{
			return pathFindPosition(CurrentCtrl);
		}
	}

	public override bool InterAct (InterActiveInfo info)
	{
		string sound = HitSound.Get();
		if (!string.IsNullOrEmpty(sound)) {
			Singleton<GameSoundManager>.Instance.PlaySoundSE(sound, 0);
		}
		
		// Integer division, floored at 1: rate 100, damage 30, MaxHP 1000 gives 3000/1000 = 3.
		// Rate 10 gives 300/1000 = 0, raised to 1. PC-camp hitters push the value up and all
		// others push it down.
		int value = Mathf.Max (1, (conversionRate * info.m_iDamage) / CharAttr.MaxHP);
		((FightingBehavior.Mine)FightingBehavior.Manager.Instance).ChangeOccupyValue (info.m_Activer.Camp == CampType.PcCamp ? value : -value);
		ShowHitSFX();
		return true;
	}
	
	public override void UpdateComponents ()
	{}
	
	public override void ResetToWait ()
	{}
	
	public override void SetAIEnable (bool bEnable)
	{}
	
	public override void ResetAI ()
	{}

	public override void SetHP(int HP)
	{
		throw new System.NotImplementedException();
	}
	
	public override bool TryGetScore (FightingBehavior.ARAM aram, IController acter, out int score)
	{
		throw new System.NotImplementedException();
	}
	
	#region Property
	public override Influence Influence 
	{
		get
		{
			return null;
		}
	}
	
	public override bool IsDead 
	{
		get
		{
			return false;
		}
	}
	
	public override CharacterAttribute CharAttr 
	{
		get
		{
			// Adds the attribute component on first access; Init reads this property, so the
			// component exists before its data is set.
			if (_CharAttr == null) 
			{
				_CharAttr = this.gameObject.AddComponent<CharacterAttribute>();
			}
			return _CharAttr;
		}
	}
	
	public override CollisionShape Shape 
	{
		get
		{
			return _Shape;
		}
	}
	
	public override ShapeTypes ShapeType 
	{
		get
		{
			return Shape.shapeType;
		}
	}
	
	public override Vector3 Position 
	{
		get
		{
			return UnityTransform.position;
		}
		set
		{
			UnityTransform.position = value;
		}
	}
	
	public override Vector3 Face 
	{
		get
		{
			throw new System.NotImplementedException();
		}
		set
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override float ColliderRadius 
	{
		get
		{
			throw new System.NotImplementedException();
		}
	}
	
	public override Vector3 BoxSize 
	{
		get
		{
			// Zero when the attached collider is not a BoxCollider.
			return  GetComponent<Collider>() is BoxCollider ? (GetComponent<Collider>() as BoxCollider).size : Vector3.zero;
		}
	}
	
	public override bool CanInterAct 
	{
		get;set;
	}
	
	public override Vector3 TargetPosition (IController charCtrl)
	{
		return pathFindPosition(charCtrl);
	}
	
	public override Transform TGP {
		get {
			throw new System.NotImplementedException ();
		}
	}
	
	public override Transform BTGP {
		get {
			throw new System.NotImplementedException ();
		}
		set {
			throw new System.NotImplementedException ();
		}
	}
	
	public override CampType Camp {
		get { return CampType.None; }
		set {
			throw new System.NotImplementedException ();
		}
	}
	
	public override HUDPoolObject HUDObject {
		get {
			throw new System.NotImplementedException ();
		}
		set {
			throw new System.NotImplementedException ();
		}
	}
	#endregion
	#endregion
	
	
	
	public void Init(CharCreateData data, int conversionRate)
	{
		// The shape is created and bound to this controller before its grids, zone normal and edge
		// blocks are set up, since those steps work on it.
		_Shape = gameObject.AddComponent<CollisionShape>();
		_Shape.Init(this, ShapeTypes.Box, GameObjectType.SceneObjects);
		
		_Shape.InitGrids(TELRIRELMainController.Instance.GridSystem);
		_Shape.FindNormalToCurrentZone();
		_Shape.SetGridEdgeBlock();
		
		
		CharAttr.Init( data, this);
		
		CanInterAct = true;
		
		mineColorControls = GetComponentsInChildren<MineColorControl>();
		
		this.conversionRate = conversionRate;
		

		
		
		ModelName = gameObject.name;

		// Strips the "(Clone)" suffix Unity gives instantiated objects so the name matches the
		// sound table key; "Mine01(Clone)" becomes "Mine01".
		if ( ModelName.Contains("(Clone)"))
			ModelName = ModelName.Remove( ModelName.LastIndexOf( "(Clone)"));
		
		DeadSound = 	new RandomString(CommonData.Instance.mDObjectSoundTable.GetValueList<string>( ModelName, "DeadSound"));
		HitSound= new RandomString(CommonData.Instance.mDObjectSoundTable.GetValueList<string>( ModelName, "HitSound"));

	}
	
	/// <summary>
	/// Relies on mineColorControls from Init, so it must not be called before Init.
	/// </summary>
	public void ColorControl(float displayRate)
	{
		this.displayRate = displayRate;
		
		for(int i = mineColorControls.Length - 1; i>= 0; i--)
		{
			mineColorControls[i].ColorControl(displayRate);
		}
	}
	
	/// <summary>
	/// Parents the pooled effect at the mine's centre when one is available; the dead sound plays
	/// either way.
	/// </summary>
	void ShowSFX(string fileName)
	{
		GameSFX vfx = SFXPools.Instance.GetPoolSFX(fileName, true, "SFX/");
        if (vfx != null)
        {
            vfx.transform.parent = transform;
            vfx.transform.localPosition = Vector3.zero;
        }
		
		string sound = DeadSound.Get();
		if (!string.IsNullOrEmpty(sound)) {
			Singleton<GameSoundManager>.Instance.PlaySoundSE(sound, 0);
		}
	}

	public void ShowRuneRed()
	{
		ShowSFX("rune_red");
	}

	public void ShowRuneBlue()
	{
		ShowSFX("rune_blue");
	}

	void ShowHitSFX()
	{
		GameSFX vfx = SFXPools.Instance.GetPoolSFX("HIT_LUEN_EX", true, "SFX/BSC/");
		
		if (vfx != null)
		{
			vfx.transform.parent = transform;
			vfx.transform.localPosition = Vector3.zero;
		}
		
		if (vfx == null) return;
		
		// Tints the hit effect's own color controls with the stored rate so it matches the mine.
		MineColorControl[] controlls = vfx.GetComponentsInChildren<MineColorControl>();
		
		for(int i = controlls.Length - 1; i>= 0; i--)
		{
			controlls[i].ColorControl(displayRate);
		}
	}


}
