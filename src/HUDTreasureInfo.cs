/*
 * A pooled treasure name tag: a label with a background sprite sized to match, plus a TINode that
 * holds its screen position and extents for the manager's overlap checks. Init binds it to a
 * manager and a treasure, sets the text, gradient and depth from the quality level, and starts a
 * three-second timer. Update hides the tag once that timer passes if the game UI asks all tags to
 * fade. The manager moves tags in two stages: Update2DPosition projects the owner into HUD space,
 * and SetLocalPosition stores a shift chosen while sorting. UpdatePosition then applies position
 * plus shift, or hides the tag. Disable clears the owner and returns the tag to the pool.
 */
using MExtensions;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HUDTreasureInfo : PoolUnit
{
	public TINode node;

	public TreasureObject Owner;

	public UISprite sprite;

	public UILabel label;

	private MString nameString;

	public bool HideInSort;

	private bool ShowInfo;

	private float _fWaitSeconds;

	public int ID;

	public Vector3 extents;

	private TELRIRELMainController m_pController;

	private HUDGameUI m_pGameUI;

	private HUDTreasureInfoManager infoManager;

	private Vector3 Real2DPosition;

	public int SortingLevel;

	private bool Deleted;

	private bool Activate = true;

	public Vector3 LocalVector = Vector3.zero;

	public bool NeedToShow
	{
		get
		{
			return this.ShowInfo;
		}
	}

	public int width
	{
		get;
		private set;
	}

	public int height
	{
		get;
		private set;
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint<HUDTreasureInfo>(this);
	}

	public void Init(HUDTreasureInfoManager InfoManager, TreasureObject treasureObject, Color Top, Color Bottom, int level, string treasureName)
	{
		this.infoManager = InfoManager;
		this.Owner = treasureObject;
		if (this.Owner != null)
		{
			// A back reference so the treasure can reach its own tag.
			this.Owner.TreasureInfo = this;
		}
		if (this.label == null)
		{
			this.label = base.gameObject.GetComponent<UILabel>();
			if (this.label == null)
			{
				this.label = base.gameObject.AddComponent<UILabel>();
			}
		}
		// The string buffer survives pool reuse and is cleared rather than reallocated.
		if (this.nameString == null)
		{
			this.nameString = new MString(0, 0x20);
		}
		else
		{
			this.nameString.Clear();
		}
		this.nameString.Append(treasureName);
		this.label.SetDirectParent(this.infoManager.Panel);
		this.label.text = this.nameString.ToString_NoGC(true);
		this.label.MarkAsChanged();
		this.label.gradientTop = Top;
		this.label.gradientBottom = Bottom;
		if (!this.label.gameObject.activeSelf)
		{
			this.label.gameObject.SetActive(true);
		}
		// Label depth is level+131 and sprite depth level+130, so the text always draws one step
		// above its background.
		this.label.depth = level + 0x83;
		if (this.sprite == null)
		{
			this.sprite = base.gameObject.GetComponent<UISprite>();
			if (this.sprite == null)
			{
				this.sprite = base.gameObject.AddComponent<UISprite>();
				this.sprite.spriteName = "HUD_black";
			}
		}
		this.sprite.SetDirectParent(this.infoManager.Panel);
		this.sprite.depth = level + 130;
		// The background copies the label size. width and height cache it for InScreen checks and
		// the node size.
		int num = this.label.width;
		this.sprite.width = num;
		this.width = num;
		num = this.label.height;
		this.sprite.height = num;
		this.height = num;
		// Ownerless tags, such as those warmed up by the manager, get a node at the origin.
		if (this.Owner != null)
		{
			this.node = new TINode(this.Owner.Position, new Vector3((float)this.width, (float)this.height));
			this.extents = this.node.extents;
		}
		else
		{
			this.node = new TINode(Vector3.zero, new Vector3((float)this.width, (float)this.height));
			this.extents = this.node.extents;
		}
		this.SortingLevel = level;
		this.m_pController = TELRIRELMainController.Instance;
		this.m_pGameUI = this.m_pController.GameUI;
		// The fade deadline is three seconds from now, and Update checks it.
		this._fWaitSeconds = 3f + Time.time;
		this.Activate = true;
		this.ShowInfo = true;
		this.HideInSort = false;
		this.LocalVector = Vector3.zero;
		// Deleted persists across pool reuse, so stray children are removed only on the first Init
		// of each object.
		if (!this.Deleted)
		{
			this.DeleteOtherLabelGameObject();
		}
		this.Update2DPosition();
		if (this.ShowInfo)
		{
			this.UpdatePosition();
		}
	}

	private void DeleteOtherLabelGameObject()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			GameObject gameObject = base.transform.GetChild(i).gameObject;
			if (gameObject != this.label.gameObject && gameObject != this.sprite.gameObject)
			{
				// Unity destroys objects at the end of the frame, so the child indices stay valid
				// for the rest of this loop.
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		this.Deleted = true;
	}

	public void HideInfo()
	{
		// Unity's overloaded equality makes this true for a destroyed component, so HideInfo is a
		// no-op on one.
		if (this == null)
		{
			return;
		}
		if (base.transform != null)
		{
			base.transform.position = HUDGameUI.OutScreenPos;
		}
		this.ShowInfo = false;
		this.sprite.enabled = false;
		this.label.enabled = false;
	}

	public void Update2DPosition()
	{
		if (this.Owner != null)
		{
			// Uses the dropName transform when the treasure has one, otherwise the treasure's own
			// transform.
			Vector3 position = (!(this.Owner.dropName != null)) ? this.Owner.transform.position : this.Owner.dropName.position;
			// Stores the projection both as the unshifted base and as the node position used for
			// overlap tests.
			this.Real2DPosition = (this.node.position = this.m_pGameUI.CountWorld2ScreenLocal(position));
		}
	}

	public void Disable()
	{
		this.Owner = null;
		this.Activate = false;
		// Moves the node off screen so this tag can no longer intersect others.
		this.node.position = HUDGameUI.OutScreenPos;
		this.LocalVector = Vector3.zero;
		this.HideInfo();
		this._fWaitSeconds = 0f;
		// Adds to the pool only if not already pooled, so repeated Disable calls do not add it
		// twice.
		if (!this.isPooled)
		{
			NewObjectPool<HUDTreasureInfo>.Instance.Add2D(this);
		}
	}

	private void Update()
	{
		if (!this.Activate)
		{
			this.Disable();
			return;
		}
		this.ResizeSprite();
		// Fading happens only while the UI flag is set and the three seconds from Init or ReShow
		// have passed.
		if (this.ShowInfo && this.m_pGameUI.m_base.FadeAllTreasureInfo && Time.time > this._fWaitSeconds)
		{
			this.HideInfo();
		}
	}

	public void ResizeSprite()
	{
		// The label size can change after its text changes. This keeps the sprite, the cached size
		// and the node extents in step. Tags without an owner are skipped.
		if (this.Owner != null && (this.label.width != this.sprite.width || this.label.height != this.sprite.height))
		{
			int num = this.label.width;
			this.sprite.width = num;
			this.width = num;
			num = this.label.height;
			this.sprite.height = num;
			this.height = num;
			this.node.SetSize(new Vector3((float)this.width, (float)this.height));
			this.extents = this.node.extents;
		}
	}

	public void SetLocalPosition(Vector3 Pos)
	{
		this.node.position = Pos;
		// The shift is kept relative to the projection, so it follows the treasure when it moves.
		// For example, base (100, 50) and Pos (160, 50) give LocalVector (60, 0).
		this.LocalVector = Pos - this.Real2DPosition;
	}

	public void ResetLocalVector()
	{
		this.LocalVector = Vector3.zero;
	}

	public void UpdatePosition()
	{
		// Hides the tag if sorting marked it hidden or if its shift exceeds hideDist on either
		// axis. For example, with hideDist 300, a shift of x = 320 hides it.
		if (this.HideInSort || Mathf.Abs(this.LocalVector.x) > this.infoManager.hideDist || Mathf.Abs(this.LocalVector.y) > this.infoManager.hideDist)
		{
			this.HideInfo();
			return;
		}
		base.transform.localPosition = this.Real2DPosition + this.LocalVector;
		if (!this.m_pGameUI.InScreen(base.transform.localPosition, this.width, this.height))
		{
			this.HideInfo();
		}
		else if (this.infoManager == null)
		{
			// With no manager the tag is placed but its widgets are not re-enabled.
			return;
		}
		else
		{
			this.ShowInfo = true;
			this.sprite.SetDirectParent(this.infoManager.Panel);
			this.sprite.enabled = true;
			this.label.SetDirectParent(this.infoManager.Panel);
			this.label.enabled = true;
		}
	}

	public void ReShow()
	{
		// Restarts the fade timer and re-enables both widgets. The transform itself moves on the
		// manager's next UpdatePosition pass.
		this._fWaitSeconds = 3f + Time.time;
		this.Activate = true;
		this.ShowInfo = true;
		this.sprite.SetDirectParent(this.infoManager.Panel);
		this.sprite.enabled = true;
		this.label.SetDirectParent(this.infoManager.Panel);
		this.label.enabled = true;
		this.Update2DPosition();
	}
}
