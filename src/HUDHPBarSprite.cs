/*
 * Draws one overhead health bar made of a fill sprite, its background, a buff strip, a name label
 * and optional tick marks, and parks the bar off screen whenever it is hidden. ScaleSpriteCtrl
 * owns a pool of five cloned tick sprites: PreInit creates them, Add_ARAM_Type_Bar widens the bar
 * per ARAM_Bar_Type and lays the ticks out, and Remove_ARAM_Type_Bar returns them and restores the
 * scale. canUpdatePos gates UpdatePosition; ShowSprite(false) and Disable clear it, and only
 * ShowSprite(true) sets it again.
 */
using UnityEngine;



public class HUDHPBarSprite : MonoBehaviour
{
	/// <summary>
	/// While true, ShowSprite always hides and UpdatePosition does not re-enable the sprites;
	/// Disable clears it.
	/// </summary>
	public bool bossViewSelect = false;
	/// <summary>
	/// Values 0 to 2 index spriteName; Count (3) is past the end of that array.
	/// </summary>
	public enum BarColor
	{
		Green = 0,
		Blue,
		Red,

		Count,

		// Names other callers use for the same three sprites.
		IFF_Ally = Blue,
		IFF_Enemy = Red,
		BLACK = Green,
		RED = Red,
	}
	/// <summary>
	/// Tick marks on the bar. _sprites holds five clones with matching flags in spritePool (true
	/// means free), and current lists those in use in placement order.
	/// </summary>
	[System.Serializable]
	public struct ScaleSpriteCtrl
	{
		#region Data
		private const int MaxAmount = 36000;
		private const int eachAmount = 3000;

		private const int poolCount = 12;

		public bool isEnable;
		private UIPanel parentPanel;
		private UISprite _sprite;
		private BetterList<UISprite> _sprites;
		private BetterList<UISprite> current;
		private BetterList<bool> spritePool;

		private GameObject _parent;

		private Vector3 originScale;
		private Vector3 eachScale;

		[SerializeField]
		private int origWidth;
		[SerializeField]
		private int origHeight;

		[SerializeField]
		private int currentCount ;
		[SerializeField]
		private int lastCount ;
		[SerializeField]
		private float MaxX;
		[SerializeField]
		private float MinX;
		[SerializeField]
		private float Length;

		#endregion

		/// <summary>
		/// True before Init sets the layout, or when both markers sit at x 0. Remove does not reset
		/// these values, so Add_ARAM_Type_Bar otherwise initializes only once.
		/// </summary>
		public bool isNull { get { return ( MaxX == 0 && MinX == 0 && Length == 0); } }

		/// <summary>
		/// Widening per type: NORMAL and POWERRISE 2x width, TOWER 3x width and 2x height, DOBJECT
		/// 6x width and 3x height, with tick widths 1, 1.5 and 1.75. The scale before widening is
		/// kept for Remove.
		/// </summary>
		public void Init(GameObject parent, UIPanel ParentPanel, UISprite HPSprite, UISprite HPBackgroundSprite, UISprite sprite, GameObject MaxPos, GameObject MinPos, int maxHP, HUDHPBarSprite.ARAM_Bar_Type type)
		{
			origWidth = HPSprite.width;
			origHeight = HPSprite.height;
			_sprite = sprite;
			parentPanel = ParentPanel;

			float scaleX = 2f;
			float sprScaleX = 1f;

			float scaleY = 1;

			switch (type)
			{
				case HUDHPBarSprite.ARAM_Bar_Type.NORMAL:
					break;
				case HUDHPBarSprite.ARAM_Bar_Type.TOWER:
					scaleX = 3f;
					scaleY = 2f;
					sprScaleX = 1.5f;
					break;
				case HUDHPBarSprite.ARAM_Bar_Type.DOBJECT:
					scaleX = 6f;
					scaleY = 3f;
					sprScaleX = 1.75f;
					break;
				default:
					break;
			}

			Vector3 scale = HPSprite.transform.localScale;
			originScale = scale;
			scale.x *= scaleX;
			scale.y *= scaleY;

			HPSprite.transform.localScale = scale;
			HPBackgroundSprite.transform.localScale = scale;


			// Markers are scaled in place: at -50 and 50, a NORMAL bar gets MinX -100, MaxX 100
			// and Length 200.
			MaxX = MaxPos.transform.localPosition.x * scaleX;
			MaxPos.transform.localPosition = new Vector3(MaxX, 0, 0);

			MinX = MinPos.transform.localPosition.x * scaleX;
			MinPos.transform.localPosition = new Vector3(MinX, 0, 0);

			Length = MaxX - MinX;

			// Tick x is set outright to the type's tick width, while y is multiplied by the height
			// factor.
			eachScale = _sprite.transform.localScale;
			eachScale.x = sprScaleX;
			eachScale.y *= scaleY;

			_parent = parent;
			currentCount = 0;
			lastCount = 0;

			// The pool is built here only when PreInit has not already created it.
			if (_sprites == null)
			{
				_sprites = new BetterList<UISprite>();

				current = new BetterList<UISprite>();
				spritePool = new BetterList<bool>();

				if (_sprites.size == 0 && spritePool.size == 0)
				{
					_sprite.SetDirectParent(parentPanel);
					_sprite.gameObject.SetActive(true);

					for (int index = 0; index < 5; index++)
					{
						GameObject temp = GameObject.Instantiate(_sprite.gameObject) as GameObject;

						temp.transform.parent = _parent.transform;
						temp.transform.localScale = Vector3.one;

						_sprites.Add(temp.GetComponent<UISprite>());
						spritePool.Add(true);
					}

					_sprite.gameObject.SetActive(false);
				}
			}

			ScaleResizePercent();
		}

		/// <summary>
		/// Always builds a fresh pool of five disabled clones parented under the bar object.
		/// </summary>
		public void CreateSubSprites(GameObject parent, UIPanel ParentPanel, UISprite sprite)
		{
			parentPanel = ParentPanel;
			_sprite = sprite;
			_parent = parent;

			_sprites = new BetterList<UISprite>();

			current = new BetterList<UISprite>();
			spritePool = new BetterList<bool>();

			if (_sprites.size == 0 && spritePool.size == 0)
			{
				_sprite.SetDirectParent(parentPanel);
				_sprite.gameObject.SetActive(true);

				for (int index = 0; index < 5; index++)
				{
					GameObject temp = GameObject.Instantiate(_sprite.gameObject) as GameObject;

					temp.transform.parent = _parent.transform;
					temp.transform.localScale = Vector3.one;

					_sprites.Add(temp.GetComponent<UISprite>());
					_sprites.buffer[index].enabled = false;
					spritePool.Add(true);
				}

				_sprite.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns null once all five clones are taken.
		/// </summary>
		private UISprite GetPooledSprite()
		{
			for (int i = 0; i < spritePool.size; i++)
			{
				if (spritePool.buffer[i])
				{
					spritePool.buffer[i] = false;

					_sprites.buffer[i].SetDirectParent(parentPanel);

					_sprites.buffer[i].enabled = true;

					return _sprites[i];
				}
			}

			return null;
		}

		/// <summary>
		/// If obj is not in the pool, current is left unchanged.
		/// </summary>
		private void PoolObject(UISprite obj, int currentIndex)
		{
			for (int i = 0; i < _sprites.size; i++)
			{
				if (_sprites.buffer[i] == obj)
				{
					spritePool.buffer[i] = true;

					_sprites.buffer[i].enabled = false;
					current.RemoveAt(currentIndex);

					break;
				}
			}
		}

		/// <summary>
		/// The count is fixed at 5; its difference from lastCount decides whether clones go back
		/// from the front of current or come from the pool.
		/// </summary>
		public void ScaleResizePercent()
		{
			currentCount = 5;

			if (currentCount == 0)
			{
				for (int i = 0; i < current.size; i++)
				{
					PoolObject(current.buffer[0], 0);
				}
			}
			else
			{
				int diffCount = lastCount - currentCount;

				if (diffCount > 0)
				{
					for (int i = 0; i < diffCount; i++)
					{
						PoolObject(current.buffer[0], 0);
					}
				}
				else if (diffCount < 0)
				{
					diffCount = -diffCount;

					for (int i = 0; i < diffCount; i++)
					{
						UISprite temp = GetPooledSprite();

						if (temp == null)
						{ continue; }

						temp.transform.parent = _parent.transform;
						temp.depth = _sprite.depth;
						current.Add(temp);
					}
				}

				// Tick i sits at MinX + 0.2 * i * Length, and fractions of 0.975 or more are
				// skipped, so the fifth is never placed: with MinX -100 and Length 200 the ticks
				// land at -60, -20, 20 and 60.
				for (int i = 1; i <= currentCount; i++)
				{
					float xPos = MinX;
					float width = 0.2f * i;
					if (width == 0 || width >= 0.975f)
					{ continue; }

					xPos += width * Length;

					current.buffer[i - 1].transform.localPosition = new Vector3(xPos, 0, 0);
					current.buffer[i - 1].transform.localScale = eachScale;
				}
			}


			lastCount = currentCount;

			isEnable = true;
		}

		/// <summary>
		/// Each return shifts current down, so the front entry is always taken. Does nothing if
		/// Init never laid the bar out.
		/// </summary>
		public void Remove(UISprite HPBar, UISprite BackgroundBar)
		{
			if (isNull)
			{ return; }

			currentCount = 0;

			for (int i = current.size; i > 0; i--)
			{
				PoolObject(current.buffer[0], 0);
			}

			lastCount = currentCount;

			HPBar.transform.localScale = originScale;
			BackgroundBar.transform.localScale = originScale;

			isEnable = false;
		}

		/// <summary>
		/// Does nothing until a pool exists.
		/// </summary>
		public void ShowSprites(bool yes)
		{
			if (current == null)
			{ return; }

			for (int i = 0; i < current.size; i++)
			{
				current.buffer[i].SetDirectParent(parentPanel);
				current.buffer[i].enabled = yes;
			}

			isEnable = yes;
		}
	}

	public HUDBuff HUDBuff = null;

	public UISprite armorSprite;

	// 血条对象
	public UISprite _HPBar = null;
	public UISprite _HPBarBackground = null;

	// 血条上的分割物体
	public UISprite _ScaleSprite = null;

	// 血条物体用于计算大小
	public GameObject MaxPos = null;
	public GameObject MinPos = null;

	public ScaleSpriteCtrl _scaleSpriteCtrl;

	// 血条父级物体
	public HUDHPBar parent = null;
	public UIPanel parentPanel = null;
	// 缓存
	protected Transform _transform = null;

	public IController Owner = null;

	// 顶部文字
	public UILabel m_pName = null;

	public bool isStartingDiffAmount;

	/// <summary>
	/// Equals HUDGameUI.OutScreenPos while parked, which UpdatePosition uses to detect the bar
	/// coming back.
	/// </summary>
	internal Vector3 _lastPosition = Vector3.zero;
	internal bool canUpdatePos = true;

	internal string[] spriteName = new[] { "id_hud_039", "id_hud_040", "id_hud_041" };
	public float pMarkOffset = 70;
	public float pNameOffset = 20;

	internal BarColor _BarColor = BarColor.Red;		// 使用的颜色
	/// <summary>
	/// Trails _BarColor so position updates reassign the sprite name only after a color change.
	/// </summary>
	internal BarColor lastColor = BarColor.Red;		// 上一次使用的颜色
	/// <summary>
	/// The bar is re-shown only when the fill actually changes.
	/// </summary>
	private float lastFillAmount;

	public BarColor m_pBarColor
	{
		get { return _BarColor; }
	}

	#region ARAM_Bar_type
	/// <summary>
	/// POWERRISE has no case in ScaleSpriteCtrl.Init and is laid out like NORMAL.
	/// </summary>
	public enum ARAM_Bar_Type
	{
		NORMAL = 0,
		TOWER,
		DOBJECT,
		POWERRISE,
		COUNT
	}

	public void Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type barType)
	{
		if (_ScaleSprite != null && MaxPos != null && MinPos != null)
		{
			// Only initializes while the layout is unset.
			if (_scaleSpriteCtrl.isNull)
			{
				_scaleSpriteCtrl.ShowSprites(true);
				_scaleSpriteCtrl.Init(gameObject, parentPanel, _HPBar, _HPBarBackground, _ScaleSprite, MaxPos, MinPos, 0, barType);
			}
		}
	}

	/// <summary>
	/// 刷新满HP总长
	/// </summary>
	public void Update_ARAM_Type_MaxHp(int MaxHP)
	{
		_scaleSpriteCtrl.ShowSprites(true);
		_scaleSpriteCtrl.ScaleResizePercent();
	}

	/// <summary>
	/// 移除设置
	/// </summary>
	public void Remove_ARAM_Type_Bar()
	{
		_scaleSpriteCtrl.ShowSprites(false);
		_scaleSpriteCtrl.Remove(_HPBar, _HPBarBackground);
	}
	#endregion

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Depths stack from the base: background 120, fill 121, ticks 122, plus Depth, so Depth 6
	/// gives 126, 127 and 128.
	/// </summary>
	public void Init(int Depth)
	{
		_HPBar.fillAmount = 1;

		enabled = true;

		if (_transform == null)
		{ _transform = transform; }

		if (_ScaleSprite != null)
		{ _ScaleSprite.depth = 122 + Depth; }

		if (_HPBar != null)
		{ _HPBar.depth = 121 + Depth; }

		if (_HPBarBackground != null)
		{ _HPBarBackground.depth = 120 + Depth; }

		_scaleSpriteCtrl.ShowSprites(false);
	}

	/// <summary>
	/// Must run before the ticks are used; it stores the panel and creates the hidden tick pool.
	/// </summary>
	public void PreInit(UIPanel ParentPanel)
	{
		parentPanel = ParentPanel;
		_scaleSpriteCtrl.CreateSubSprites(gameObject, parentPanel, _ScaleSprite);
		_scaleSpriteCtrl.ShowSprites(false);
	}

	/// <summary>
	/// Hiding parks the bar and stops position updates; showing enables the sprites and resumes
	/// them.
	/// </summary>
	public virtual void ShowSprite(bool b)
	{
		if (bossViewSelect)
		{ b = false; }

		if (_HPBar.fillAmount <= 0)
		{ b = false; }

		if (b == false)
		{
			UnShow();
		}
		else
		{
			_EnableSprites(b);
			canUpdatePos = b;
		}
	}

	// 更改颜色
	public void SwitchColor(Color color)
	{
		if (_HPBar != null)
		{
			_HPBar.color = color;
		}
	}

	// 在外部就预隐藏
	public void SetPositionToOut()
	{
		if (_transform == null)
		{ _transform = transform; }

		_lastPosition = HUDGameUI.OutScreenPos;
		_transform.localPosition = _lastPosition;

		// Pending color changes are applied here too, so a bar recolored while hidden shows the
		// right sprite.
		if (lastColor != _BarColor)
		{
			lastColor = _BarColor;

			if (_HPBar.spriteName != null)
			{
				_HPBar.spriteName = spriteName[(int)_BarColor];
			}
		}

		_EnableSprites(false);
	}

	// 更新血条位置与朝向
	public virtual void UpdatePosition(Vector2 pos)
	{
		if (canUpdatePos == false)
		{ return; }

		if (_transform == null)
		{ _transform = transform; }
		// Coming back from the parked position re-enables the sprites; a target at the off-screen
		// x hides them.
		if (_lastPosition == HUDGameUI.OutScreenPos)
		{
			_EnableSprites(true && !bossViewSelect);
		}
		else if (pos.x == HUDGameUI.OutScreenPos.x)
		{
			_EnableSprites(false);
		}

		_lastPosition = new Vector3(pos.x, pos.y);
		_transform.localPosition = _lastPosition;

		UpdateHUDBuffPosition();

		if (lastColor != _BarColor)
		{
			lastColor = _BarColor;

			if (_HPBar.spriteName != null)
			{
				_HPBar.spriteName = spriteName[(int)_BarColor];
			}
		}
	}
	public virtual void UpdateHUDBuffPosition()
	{
		// With MinPos x -100, scale 1, bar height 10 and name height 20 the strip sits at (-100,
		// 25).
		Vector3 pos = Vector3.zero;
		pos.x += MinPos.transform.localPosition.x * this.transform.localScale.x;
		pos.y += _HPBar.height * this.transform.localScale.y * 0.5f;

		pos.y += m_pName != null ? m_pName.height * this.transform.localScale.y : 0;
		HUDBuff.transform.localPosition = pos;			// 固定在名字上边缘 血条上边缘
	}
	// 更改护甲类型
	public virtual void SetArmorSprite(Influence influence)
	{
		if (armorSprite.enabled == false)
		{
			armorSprite.enabled = true;
		}
		// MR and AR above 5000 pick one of three icons (both, MR only, AR only); otherwise the
		// icon is hidden.
		if (influence.CharController.CharAttr.MR > 5000f
			&& influence.CharController.CharAttr.AR > 5000f)
		{
			armorSprite.spriteName = "HUD_p43_ye";
		}
		else if (influence.CharController.CharAttr.MR > 5000f)
		{
			armorSprite.spriteName = "HUD_p43";
		}
		else if (influence.CharController.CharAttr.AR > 5000f)
		{
			armorSprite.spriteName = "HUD_p43_bl";
		}
		else
		{
			armorSprite.enabled = false;
		}
	}
	public virtual void UpdateDiffAmount()
	{}
	// 更新血条数值
	public virtual void UpdateValue(int iValue, int iMax, bool bossBarShake = true)
	{
		if (_HPBar != null)
		{
			// Fill is value over max in floating point, so 250 of 1000 gives 0.25; once it reaches
			// 0, ShowSprite hides the bar instead.
			_HPBar.fillAmount = iValue / (iMax * 1f);
			if (lastFillAmount != _HPBar.fillAmount)
			{
				lastFillAmount = _HPBar.fillAmount;
				ShowSprite(true);

			}
		}
	}

	// 设置血条颜色
	public virtual void SetBarColor(BarColor color)
	{
		// Unlike position updates, this sets the sprite name at once, without updating lastColor.
		_BarColor = color;

		if (_HPBar != null)
		{
			_HPBar.spriteName = spriteName[(int)_BarColor];
		}
	}

	// 没显示的话就出界
	private void UnShow()
	{
		SetPositionToOut();
		canUpdatePos = false;
	}

	// 处理子物体的显示与激活
	private void _EnableSprites(bool yes)
	{
		_scaleSpriteCtrl.ShowSprites(yes);
		_HPBar.SetDirectParent(parentPanel);
		_HPBar.enabled = yes;

		_HPBarBackground.SetDirectParent(parentPanel);
		_HPBarBackground.enabled = yes;

		HUDBuff.SetVisible(yes);
	}
	public virtual void Disable()
	{
		// Clearing bossViewSelect keeps it from suppressing a later show.
		SetPositionToOut();
		canUpdatePos = false;
		enabled = false;
		bossViewSelect = false;
	}
}
