/*
 * Creates, tracks and lays out treasure name tags on a HUD panel. InitTreasureInfoManager
 * registers the tag prefab as a pool source and collects one gradient pair per quality level from
 * the prefab's labels. It then pre-clones instances and warms them over several frames in
 * _SInitInfo. AddTreasureInfo and RemoveTreasureInfo keep a map from treasure to tag and count the
 * changes. Each LateUpdate uses those counts, a timer started after removals, and camera zoom or
 * sideways movement to decide whether to re-project, re-sort and reposition every tag. Sorting
 * first hides low-level tags that overlap, then pushes the remaining overlaps apart along x and
 * then along y.
 */
using MExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDTreasureInfoManager : MonoBehaviour
{
	public static readonly string HUDTreasureInfoName = "UILocal/Prefabs/TreasureInfo";

	private MDictionary<TreasureObject, HUDTreasureInfo> treasureObjects = new MDictionary<TreasureObject, HUDTreasureInfo>();

	private TELRIRELMainController m_pContriller;

	private HUDGameUI m_pGameUI;

	public UIPanel Panel;

	public List<Color> Top = new List<Color>();

	public List<Color> Bottom = new List<Color>();

	private int IDCount;

	private int addCount;

	private int removeCount;

	/// <summary>
	/// Built from the main camera's yaw at init. It rotates the camera position so sideways
	/// movement shows up as a change in x.
	/// </summary>
	private Matrix2x2 camMatrix;

	/// <summary>
	/// The rotated camera x recorded at the last reset caused by movement. It is not updated on
	/// smaller moves, so drift builds up until it crosses the threshold.
	/// </summary>
	private Vector2 MainPCPosInCameraWorldLast;

	private float lastCamField;

	public bool NeedToSortOnce;

	/// <summary>
	/// float.MaxValue means no timed reset is pending.
	/// </summary>
	private float appointTime = float.MaxValue;

	/// <summary>
	/// The largest sorting shift allowed on either axis before a tag is hidden instead.
	/// </summary>
	public float hideDist = 300f;

	/// <summary>
	/// Scratch list rebuilt each LateUpdate that needs an update. Sorting reorders it in place.
	/// </summary>
	private List<HUDTreasureInfo> list = new List<HUDTreasureInfo>();

	private bool _needToUpdate;

	private GameObject _TreasureInfoInactivated;

	private Camera _camera3D;

	private Transform _camera3dTransform;

	public GameObject TreasureInfoInactivated
	{
		get
		{
			// The collector is created lazily and kept inactive. Its position serves as a parking
			// spot during warm-up.
			if (this._TreasureInfoInactivated == null)
			{
				this._TreasureInfoInactivated = new GameObject("TreasureInfoInactivatedCollector");
			}
			if (this._TreasureInfoInactivated != null)
			{
				this._TreasureInfoInactivated.SetActive(false);
			}
			return this._TreasureInfoInactivated;
		}
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint<HUDTreasureInfoManager>(this);
	}

	public void AddTreasureInfo(TreasureObject treasureObject, Transform labelTrans, string treasureName)
	{
		HUDTreasureInfo hUDTreasureInfo = NewObjectPool<HUDTreasureInfo>.Instance.Get2D(HUDTreasureInfoManager.HUDTreasureInfoName, false);
		if (hUDTreasureInfo != null)
		{
			// Quality maps to a level with itemQuality−1 clamped to 0..5. For example, quality 1
			// gives 0 and quality 9 gives 5. Top and Bottom must therefore hold at least level+1
			// entries.
			int num = Mathf.Clamp(treasureObject.itemQuality - 1, 0, 5);
			hUDTreasureInfo.Init(this, treasureObject, this.Top[num], this.Bottom[num], num, treasureName);
			if (hUDTreasureInfo.transform.parent != base.transform)
			{
				hUDTreasureInfo.transform.parent = base.transform;
			}
			// The starting position uses labelTrans when given. Later Update2DPosition calls
			// project the treasure's own or dropName position instead.
			hUDTreasureInfo.transform.localPosition = this.m_pGameUI.CountWorld2ScreenLocal((!(labelTrans == null)) ? labelTrans.position : treasureObject.transform.position);
			hUDTreasureInfo.transform.localScale = Vector3.one;
			hUDTreasureInfo.ID = this.IDCount;
			this.IDCount++;
			this.treasureObjects.Add(treasureObject, ref hUDTreasureInfo);
			this.addCount++;
			// Every add forces a full update and re-sort on the next LateUpdate.
			this.ResetLateUpdate();
		}
	}

	public void InitTreasureInfoManager()
	{
		if (this.Panel == null)
		{
			this.Panel = base.GetComponent<UIPanel>();
		}
		this.m_pContriller = TELRIRELMainController.Instance;
		// In ARAM or PVP modes setup stops here, before the pool, colours and game UI are set.
		if (this.m_pContriller == null || this.m_pContriller.IsARAMmode || this.m_pContriller.IsPVPmode)
		{
			return;
		}
		if (base.gameObject.GetComponent<TreasureInfoPool>() == null)
		{
			base.gameObject.AddComponent<TreasureInfoPool>();
		}
		BetterList<HUDTreasureInfo> betterList = new BetterList<HUDTreasureInfo>(0);
		string hUDTreasureInfoName = HUDTreasureInfoManager.HUDTreasureInfoName;
		UnityEngine.Object asset = this.m_pContriller.loader.GetAsset(hUDTreasureInfoName, true);
		if (asset != null)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(asset) as GameObject;
			HUDTreasureInfo hUDTreasureInfo = gameObject.GetComponent<HUDTreasureInfo>();
			if (hUDTreasureInfo == null)
			{
				hUDTreasureInfo = gameObject.AddComponent<HUDTreasureInfo>();
			}
			NewObjectPool<HUDTreasureInfo>.Instance.AddSource2D(hUDTreasureInfoName, hUDTreasureInfo);
			int i = 0;
			int childCount = hUDTreasureInfo.transform.childCount;
			while (i < childCount)
			{
				GameObject gameObject2 = hUDTreasureInfo.transform.GetChild(i).gameObject;
				UILabel component = gameObject2.GetComponent<UILabel>();
				// Colours are appended in the prefab's child order, and that order becomes the
				// quality-level index.
				if (component != null)
				{
					this.Top.Add(component.gradientTop);
					this.Bottom.Add(component.gradientBottom);
				}
				i++;
			}
		}
		// j starts at 1, so MaxPoolLimit−1 clones are made here.
		int j = 1;
		int maxPoolLimit = NewObjectPool<HUDTreasureInfo>.Instance.MaxPoolLimit;
		while (j < maxPoolLimit)
		{
			HUDTreasureInfo hUDTreasureInfo2 = NewObjectPool<HUDTreasureInfo>.Instance.CloneSource(hUDTreasureInfoName);
			hUDTreasureInfo2.name = hUDTreasureInfoName;
			betterList.Add(hUDTreasureInfo2);
			j++;
		}
		this.m_pGameUI = this.m_pContriller.GameUI;
		this.camMatrix = new Matrix2x2(this.m_pContriller.CameraMain.transform.eulerAngles.y);
		this.lastCamField = this.m_pContriller.CameraMain.fieldOfView;
		base.StartCoroutine(this._SInitInfo(betterList));
	}

	private IEnumerator _SInitInfo(BetterList<HUDTreasureInfo> infos)
	{
		int i = 0;
		int imax = infos.size;
		while (i < imax)
		{
			// First frame: the clones are parked at the collector's position.
			infos[i].transform.position = this.TreasureInfoInactivated.transform.position;
			i++;
		}
		yield return 0;
		i = 0;
		imax = infos.size;
		while (i < imax)
		{
			// Next frame: the clones are handed to the pool.
			NewObjectPool<HUDTreasureInfo>.Instance.Add2D(infos[i]);
			i++;
		}
		infos.Clear();
		yield return 0;
		i = 0;
		// The count is read once, so only the instances pooled at this point are warmed.
		imax = NewObjectPool<HUDTreasureInfo>.Instance.GetPoolCount(HUDTreasureInfoManager.HUDTreasureInfoName);
		while (i < imax)
		{
			HUDTreasureInfo info = NewObjectPool<HUDTreasureInfo>.Instance.Get2D(HUDTreasureInfoManager.HUDTreasureInfoName, false);
			if (info != null)
			{
				// Init with no owner and an empty name runs each tag's one-time child cleanup and
				// sizing before real use.
				info.Init(this, null, this.Top[0], this.Bottom[0], 0, string.Empty);
				if (info.transform.parent != base.transform)
				{
					info.transform.parent = base.transform;
				}
				infos.Add(info);
			}
			i++;
		}
		// After half a second every warmed tag is disabled, which returns it to the pool.
		yield return new WaitForSeconds(0.5f);
		i = 0;
		imax = infos.size;
		while (i < imax)
		{
			infos[i].Disable();
			i++;
		}
		yield break;
	}

	public void RemoveTreasureInfo(TreasureObject treasureObject)
	{
		int index = -1;
		if (this.treasureObjects.ContainsKey(treasureObject, out index))
		{
			HUDTreasureInfo hUDTreasureInfo = this.treasureObjects.Values[index];
			if (hUDTreasureInfo != null)
			{
				hUDTreasureInfo.Disable();
			}
			this.treasureObjects.Remove(treasureObject);
			this.removeCount++;
			// Each removal sets a full reset three seconds later, so a burst of removals settles
			// once. A later add cancels it.
			this.appointTime = Time.time + 3f;
		}
	}

	public void SetUpdateThisFrame()
	{
		this._needToUpdate = true;
	}

	private void ResetLateUpdate()
	{
		this.appointTime = float.MaxValue;
		this.addCount = 0;
		this.removeCount = 0;
		// Sets both flags: positions refresh on the next LateUpdate and the overlap sort runs
		// once.
		this._needToUpdate = (this.NeedToSortOnce = true);
	}

	private void ResetAllLocalPos()
	{
		List<HUDTreasureInfo> values = this.treasureObjects.Values;
		int count = values.Count;
		for (int i = 0; i < count; i++)
		{
			values[i].ResetLocalVector();
		}
	}

	private void HideAllInfo()
	{
		List<HUDTreasureInfo> values = this.treasureObjects.Values;
		int count = values.Count;
		for (int i = 0; i < count; i++)
		{
			// Skips destroyed tags and tags already hidden.
			if (!(values[i] == null))
			{
				if (values[i].NeedToShow)
				{
					values[i].HideInfo();
				}
			}
		}
	}

	private bool GetCamera()
	{
		this._camera3D = Scene3D.Scene3DInstance.Camera3D;
		if (this._camera3D == null)
		{
			return false;
		}
		this._camera3dTransform = this._camera3D.transform;
		return true;
	}

	private void LateUpdate()
	{
		if (this.treasureObjects.Count == 0)
		{
			return;
		}
		if (!this.m_pGameUI.CanCountWorld2ScreenLocal)
		{
			this.HideAllInfo();
			return;
		}
		if (this._camera3D == null && !this.GetCamera())
		{
			return;
		}
		// More than six adds or removes since the last reset (for example seven removals), or an
		// expired removal timer, trigger a reset. Shifts are also cleared so sorting starts from
		// true positions.
		if (this.addCount > 6 || this.removeCount > 6 || this.appointTime < Time.time)
		{
			this.ResetLateUpdate();
			this.ResetAllLocalPos();
		}
		else if (MCalculations.Abs(this._camera3D.fieldOfView - this.lastCamField) > 3f)
		{
			this.ResetLateUpdate();
			this.lastCamField = this._camera3D.fieldOfView;
		}
		else
		{
			Vector2 a = this.camMatrix.RotateXZToVec2(this._camera3dTransform.position);
			// Sideways camera movement of more than 2 units in the rotated frame re-sorts from
			// true positions.
			if (MCalculations.Abs(a.x - this.MainPCPosInCameraWorldLast.x) > 2f)
			{
				this.ResetLateUpdate();
				this.ResetAllLocalPos();
				this.MainPCPosInCameraWorldLast = a;
			}
		}
		this.list.Clear();
		// flag stays true only while every tag checked so far is off screen. The first on-screen
		// tag turns it false, and later tags are not tested.
		bool flag = true;
		// Tags are re-projected and placed only on frames marked for update, either by a reset or
		// by SetUpdateThisFrame.
		if (this._needToUpdate)
		{
			List<HUDTreasureInfo> values = this.treasureObjects.Values;
			int count = values.Count;
			for (int i = 0; i < count; i++)
			{
				HUDTreasureInfo hUDTreasureInfo = values[i];
				hUDTreasureInfo.Update2DPosition();
				// Hide marks from the last sort are cleared only when a new sort is pending.
				if (this.NeedToSortOnce)
				{
					hUDTreasureInfo.HideInSort = false;
				}
				this.list.Add(hUDTreasureInfo);
				if (flag)
				{
					flag = !this.m_pGameUI.InScreen(hUDTreasureInfo.node.position, hUDTreasureInfo.width, hUDTreasureInfo.height);
				}
			}
		}
		// Sorting waits until at least one tag is on screen. Until then NeedToSortOnce stays
		// pending.
		if (this.NeedToSortOnce && !flag)
		{
			this.NeedToSortOnce = false;
			this.SortingLabel();
		}
		if (!flag)
		{
			int j = 0;
			int count2 = this.list.Count;
			while (j < count2)
			{
				if (!(this.list[j] == null))
				{
					this.list[j].UpdatePosition();
				}
				j++;
			}
		}
		else if (this._needToUpdate)
		{
			this.HideAllInfo();
		}
		this._needToUpdate = false;
	}

	public void Clear()
	{
		GameSFX gameSFX = null;
		List<HUDTreasureInfo> values = this.treasureObjects.Values;
		int count = values.Count;
		for (int i = 0; i < count; i++)
		{
			HUDTreasureInfo hUDTreasureInfo = values[i];
			if (!(hUDTreasureInfo.gameObject == null))
			{
				if (!(hUDTreasureInfo == null))
				{
					// Sound on a tag is stopped before the tag goes back to the pool.
					gameSFX = hUDTreasureInfo.GetComponent<GameSFX>();
					if (gameSFX != null)
					{
						gameSFX.Stop();
					}
					hUDTreasureInfo.Disable();
				}
			}
		}
		this.treasureObjects.Clear();
	}

	public void ShowTreasureInfoAgain()
	{
		List<HUDTreasureInfo> values = this.treasureObjects.Values;
		int count = values.Count;
		for (int i = 0; i < count; i++)
		{
			values[i].ReShow();
		}
	}

	private void SortingLabel()
	{
		// Order matters: overlaps are hidden first, then the survivors are shifted along x and
		// then along y. SortY sees the positions SortX already moved.
		this.IntersectionCheck(this.list);
		this.SortX(this.list);
		this.SortY(this.list);
	}

	private void IntersectionCheck(List<HUDTreasureInfo> list)
	{
		int i = 0;
		int count = list.Count;
		while (i < count)
		{
			for (int j = i + 1; j < list.Count; j++)
			{
				if (HUDTreasureInfoManager.Intersect(list[i], list[j]))
				{
					// Of two overlapping tags the lower level is hidden, but only at level 2 or
					// below. Equal levels leave both tags. For example, levels 1 and 4 hide the
					// level 1 tag.
					if (list[i].SortingLevel > list[j].SortingLevel)
					{
						if (list[j].SortingLevel <= 2)
						{
							list[j].HideInfo();
							list[j].HideInSort = true;
						}
					}
					else if (list[i].SortingLevel < list[j].SortingLevel)
					{
						if (list[i].SortingLevel <= 2)
						{
							list[i].HideInfo();
							list[i].HideInSort = true;
						}
					}
				}
			}
			i++;
		}
	}

	public void SortX(List<HUDTreasureInfo> list)
	{
		// Sorts left to right, so for each pair i comes before j.
		list.Sort((HUDTreasureInfo x, HUDTreasureInfo y) => (x.node.position.x >= y.node.position.x) ? ((x.node.position.x != y.node.position.x) ? 1 : 0) : -1);
		int i = 0;
		int count = list.Count;
		while (i < count)
		{
			for (int j = i + 1; j < list.Count; j++)
			{
				if (!list[i].HideInSort && !list[j].HideInSort)
				{
					if (HUDTreasureInfoManager.Intersect(list[i], list[j]))
					{
						if (list[i].SortingLevel >= list[j].SortingLevel)
						{
							// If i's left edge is at or left of j's, j moves just past i's right
							// edge with a 5 px gap. For example, i at x 0 with extent 50 and j
							// with extent 40 puts j at 95.
							if (list[i].node.position.x - list[i].extents.x <= list[j].node.position.x - list[j].extents.x)
							{
								// Moving j updates its node, so later pairs in this pass test
								// against the new position without resorting.
								list[j].SetLocalPosition(new Vector3(list[i].node.position.x + list[i].extents.x + list[j].extents.x + 5f, list[j].node.position.y));
							}
							else if (list[j].SortingLevel <= 2)
							{
								list[j].HideInfo();
								list[j].HideInSort = true;
							}
						}
						else if (list[i].SortingLevel <= 2)
						{
							list[i].HideInSort = true;
							list[i].HideInfo();
						}
					}
				}
			}
			i++;
		}
	}

	public void SortY(List<HUDTreasureInfo> list)
	{
		// Sorts top to bottom (descending y), so each j is pushed below an earlier i.
		list.Sort((HUDTreasureInfo x, HUDTreasureInfo y) => (x.node.position.y <= y.node.position.y) ? ((x.node.position.y != y.node.position.y) ? 1 : 0) : -1);
		int i = 0;
		int count = list.Count;
		while (i < count)
		{
			for (int j = i + 1; j < list.Count; j++)
			{
				if (!list[i].HideInSort && !list[j].HideInSort)
				{
					if (HUDTreasureInfoManager.Intersect(list[i], list[j]))
					{
						if (list[i].SortingLevel >= list[j].SortingLevel)
						{
							if (list[i].node.position.y - list[i].extents.y >= list[j].node.position.y - list[j].extents.y)
							{
								// For example, i at y 100 with extent 15 and j with extent 15 puts
								// j at 100−15−15−5 = 65.
								list[j].SetLocalPosition(new Vector3(list[j].node.position.x, list[i].node.position.y - list[i].extents.y - list[j].extents.y - 5f));
							}
							else if (list[j].SortingLevel <= 2)
							{
								list[j].HideInfo();
								list[j].HideInSort = true;
							}
						}
						else if (list[i].SortingLevel <= 2)
						{
							list[i].HideInfo();
							list[i].HideInSort = true;
						}
					}
				}
			}
			i++;
		}
	}

	public static bool Intersect(HUDTreasureInfo A, HUDTreasureInfo B)
	{
		// Overlap when the centre distance on both axes is within the summed extents. Touching
		// edges count, because the test uses <=.
		return MCalculations.Abs(A.node.position.x - B.node.position.x) <= A.extents.x + B.extents.x && MCalculations.Abs(A.node.position.y - B.node.position.y) <= A.extents.y + B.extents.y;
	}
}
