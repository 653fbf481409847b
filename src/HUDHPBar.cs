/*
 * Manages one unit's overhead health display. Init decides from the unit's attributes and battle
 * mode whether it gets a regular bar, a boss bar or both, registers them with the HUD screen, and
 * sets their initial visibility. Visibility rests on three flags: _bEnable is the permanent
 * switch, _neededToHide says whether the bar may auto-hide, and isCountDown tracks the hide timer.
 * Update hides the bar after _fHideAfterSeconds without a value change, or when its owner dies.
 * Value, color, scale, position and buff calls are forwarded to the sprites held in _hpBarTexture
 * and _bossHpBarTexture.
 */
using UnityEngine;


public class HUDHPBar : MonoBehaviour
{
	/// <summary>
	/// Requested scale of the regular bar; SetBarScale clamps it between HUDGameUI.OriginScale and
	/// HUDGameUI.BigScale before applying it.
	/// </summary>
	public Vector2 _BarScale = Vector2.one;

	// 血条物体的句柄
	internal GameObject _hpBarObject = null;

	internal GameObject _bossHpBarObject = null;

	/// <summary>
	/// Init sets this to null outside Unlimited mode for units whose Boss value is 2 or 3, so most
	/// uses check it for null first.
	/// </summary>
	internal HUDHPBarSprite _hpBarTexture = null;

	/// <summary>
	/// Its presence is what isBoss reports.
	/// </summary>
	internal HUDBossHPBarSprite _bossHpBarTexture = null;

	// 缓存
	private Transform _transform = null;
	// 用于更换血条颜色
	private HUDHPBarSprite.BarColor _BarColor = HUDHPBarSprite.BarColor.Red;

	private HUDGameUI gameUI = null;
	private HUDScreen _hudScreen = null;

	#region Data
	/// <summary>
	/// Permanent show switch; apart from Init, only ShowBar with changeEnable and SetNameOnly
	/// change it, and while it is false Update keeps the sprites hidden.
	/// </summary>
	private bool _bEnable = true;
	/// <summary>
	/// Zero or less, including the default -1, turns auto-hiding off.
	/// </summary>
	private float _fHideAfterSeconds = -1f;
	private float _fTimePassed = 0f;		// 记录时间间隔

	/// <summary>
	/// Shared by all bars so each new regular bar gets its own depth band; it advances by 3 per
	/// Init and wraps to 0 once past 300.
	/// </summary>
	private static int DepthCount = 0;		// 深度

	private bool isCountDown = false;

	/// <summary>
	/// Lets UpdateHPBarTexturePosition push the bar off screen once when it leaves the large
	/// screen, not on every frame.
	/// </summary>
	private bool lastInLargeScreen;

	/// <summary>
	/// Init clears this for bosses and named units; mission and ARAM calls toggle it later.
	/// </summary>
	private bool _neededToHide = true;
	#endregion

	#region Property
	public HUDHPBarSprite.BarColor m_pBarColor { get { return _BarColor; } }

	// 姓名
	public UILabel m_pName
	{
		// Returns the boss bar's label, or null without a boss bar; the regular bar's label is
		// m_pSubName.
		get
		{
			if (_bossHpBarTexture != null)
			{
				return _bossHpBarTexture.m_pName;
			}

			return null;
		}
	}

	public UILabel m_pSubName
	{
		get
		{
			if (_hpBarTexture != null)
			{
				return _hpBarTexture.m_pName;
			}

			return null;
		}
	}

	/// <summary>
	/// A bar hidden by the timeout reads as not shown even while still enabled.
	/// </summary>
	public bool isShowBar{ get { return _bEnable && isCountDown; } }


	public bool isBoss{ get { return (_bossHpBarTexture != null); } }

	public Vector2 BarScale { get { return _BarScale; } }
	#endregion

	#region Private_Method
	private Vector3 screenPos = Vector3.zero;
	private Vector3 lastScreenPos = Vector3.zero;
	#endregion

	/// <summary>
	/// The clamp applies to the scale as a whole: if either axis is below OriginScale the whole
	/// scale becomes OriginScale, else if either exceeds BigScale it becomes BigScale. With
	/// OriginScale (1,1), a request of (0.8, 1.5) becomes (1,1). Only x and y of the object's scale
	/// change; z is kept.
	/// </summary>
	public void SetBarScale(Vector2 scale)
	{
		_BarScale = scale;

		if (_BarScale.x < HUDGameUI.OriginScale.x || _BarScale.y < HUDGameUI.OriginScale.y)
		{
			_BarScale = HUDGameUI.OriginScale;
		}
		else if (_BarScale.x > HUDGameUI.BigScale.x || _BarScale.y > HUDGameUI.BigScale.y)
		{
			_BarScale = HUDGameUI.BigScale;
		}

		if (_hpBarObject)
		{
			Vector3 sc = _hpBarObject.transform.localScale;
			sc.x = _BarScale.x;
			sc.y = _BarScale.y;
			_hpBarObject.transform.localScale = sc;
		}
	}


	// 使血条隐藏
	public void Disable()
	{
		if (_hpBarTexture != null) { _hpBarTexture.Disable(); }
		if (_bossHpBarTexture != null) { _bossHpBarTexture.Disable(); }
	}

	// 销毁姓名UILable
	public void DestoryName()
	{
		// When the main controller instance is null nothing is pooled and the label reference
		// stays set.
		if (TELRIRELMainController.Instance == null)
		{ return; }

		if (_hpBarTexture != null && _hpBarTexture.m_pName != null)
		{
			_hudScreen.PoolSubName(ref _hpBarTexture.m_pName);
			_hpBarTexture.m_pName = null;
		}
	}

	// 修改血条颜色
	public void SetBarColor(HUDHPBarSprite.BarColor color)
	{
		_BarColor = color;

		if (_hpBarTexture != null)
		{
			_hpBarTexture.SetBarColor(color);
		}

		if (_bossHpBarTexture != null)
		{
			_bossHpBarTexture.SetBarColor(color);
		}
	}

	/// <summary>
	/// 获取怪物姓名
	/// </summary>
	/// <param name="contentID"></param>
	/// <param name="MonsterID"></param>
	/// <returns></returns>
	public static string GivenName(int contentID, int MonsterID)
	{
		string name = string.Empty;
		// A contentID of 0 means the name comes from the monster table: the ID is first remapped
		// by GetNewMonsterTableKey and its Name column is localized. Any other contentID is
		// localized as a key built from it, so 12 becomes "M12".
		if (contentID == 0)
		{
			MonsterID = Game.MonsterInfo.GetNewMonsterTableKey(MonsterID);
			name = Localization.Get(CommonData.Instance.mMonsterTable.GetValue<string>(MonsterID, "Name", null));
		}
		else
		{
			name = Localization.Get("M" + contentID);
		}

		return name;
	}
	public void SetHUDScreen(HUDScreen hudScreen)
	{
		_hudScreen = hudScreen;
	}
	public void Init(IController icontrol)
	{
		if (gameUI == null)
		{ gameUI = Scene3D.Scene3DInstance.GameUI; }

		if (_hudScreen == null)
		{ _hudScreen = gameUI.m_base.HUD_Screen; }

		if (_transform == null)
		{ _transform = transform; }

		// 是否Boss 判断是否用怪物血条
		bool isBoss = false;
		bool isUse = false;
		// True means a regular bar is registered too; it starts true so units without attributes
		// still get one.
		bool isContinueComin = true;

		CharacterAttribute attr = null;

		bool hasName = false;
		if (icontrol != null)
		{
			attr = icontrol.CharAttr;
			string name = string.Empty;

			if (attr)
			{
				// In Unlimited mode, ViewMode 1 gives both a boss bar and a regular bar, and any
				// other ViewMode gives only the regular bar. Elsewhere Boss values 2 and 3 get
				// only the boss bar.
				if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.Unlimited))
				{
					if (attr.ViewMode == 1)			// 关卡不隐藏血条
					{
						bool allUpdate = true;
						isUse = allUpdate;
						isContinueComin = allUpdate;
						isBoss = allUpdate;
					}
					else
					{
						isBoss = false;
						isContinueComin = true;
					}
				}
				else
				{
					isBoss = (attr.Boss == 3 || attr.Boss == 2);
					isContinueComin = !isBoss;
					if (!isContinueComin) _hpBarTexture = null;
				}

				// Only units with a positive Boss or RimColor value get a name; the rest register
				// with an empty name and hasName false.
				if (attr.Boss > 0 || attr.RimColor > 0)
				{
					name = GivenName(attr.NameID, attr.MonsterID);
				}
			}

			hasName = !string.IsNullOrEmpty(name);

			if (isBoss)
			{
				_hudScreen.RegisterBossHPBar(icontrol.Influence, this, name, false, false);
				// The boss sprite's Init runs right after registration and expects
				// _bossHpBarTexture to be set by then.
				_bossHpBarTexture.Init(attr.MaxHP, name.Trim(), attr);
			}

			if (isContinueComin)
			{
				_hudScreen.RegisterHPBar(icontrol.Influence, this, name, hasName, false);
			}
		}

		// A positive Boss value keeps the bar from auto-hiding; when attr is null the flag keeps
		// its earlier value.
		if (attr != null)
		{
			if (attr.Boss <= 0)
				_neededToHide = true;
			else
				_neededToHide = false;
		}

		_neededToHide &= !hasName;

		if (isContinueComin && _hpBarTexture != null)
		{
			_hpBarTexture.parent = this;

			if (icontrol != null)
			{
				_hpBarTexture.Owner = icontrol;
				_hpBarTexture.gameObject.name = icontrol.UnityTransform.gameObject.name;
			}

			// Each bar takes three consecutive depths from this base, hence the step of 3; bases
			// run 0, 3, up to 300, and 303 wraps back to 0.
			_hpBarTexture.Init(DepthCount);
			DepthCount += 3;

			if (DepthCount > 300)
			{
				DepthCount = 0;
			}
		}

		if (isBoss && _bossHpBarTexture != null)
		{
			_bossHpBarTexture.parent = this;

			if (icontrol != null)
			{
				_bossHpBarTexture.Owner = icontrol;
				_bossHpBarTexture.gameObject.name = icontrol.UnityTransform.gameObject.name;
			}

			// attr is non-null here because isBoss can only be set when attributes exist.
			_bossHpBarTexture.ToggleResistBar(attr.CanResist);
			_bossHpBarTexture.ShowSprite(false);

			TELRIRELMainController.Instance.BossHPHandler.Register(this);
		}

		_bEnable = true;

		SetBarScale(HUDGameUI.OriginScale);

		// Bosses and bars exempt from auto-hide start shown; others start hidden but keep _bEnable
		// true, so a later ShowBar(true) can reveal them.
		ShowBar(_neededToHide == false || isBoss == true, false);
	}


	void OnDestroy()
	{
		if (_hpBarObject)
		{
			GameObject.Destroy(_hpBarObject);
		}

		DestoryName();
		MRelease.ClearAllObjectPoint(this);
	}


	// 控制血条的显示与隐藏, changeEnable是否永久性改变
	public void ShowBar(bool b, bool changeEnable = false)
	{
		if (changeEnable)
		{ _bEnable = b; }

		if (_hpBarTexture != null)
		{
			_hpBarTexture.ShowSprite(b);
		}

		if (b)
		{
			_fTimePassed = 0f;
			isCountDown = true;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		if (_bEnable == false)
		{
			// && binds tighter than ||, so this reads: regular sprite enabled and movable, or boss
			// sprite enabled.
			if (_hpBarTexture != null && _hpBarTexture.enabled && _hpBarTexture.canUpdatePos || _bossHpBarTexture != null && _bossHpBarTexture.enabled)
			{
				ShowBar(false, false);
			}

			return;
		}

		// UpdateValue and ShowBar(true) reset the elapsed time, so only a bar left unchanged for
		// the whole timeout hides.
		if (_neededToHide == true && _fHideAfterSeconds > 0f && isCountDown)
		{
			_fTimePassed += Time.deltaTime;

			if (_fTimePassed >= _fHideAfterSeconds)
			{
				isCountDown = false;
				ShowBar(false, false);
			}
		}

		// Applies only without a boss bar, and repeats each frame while the owner is dead.
		if(_bossHpBarTexture == null && _hpBarTexture != null && _hpBarTexture.Owner != null && _hpBarTexture.Owner.IsDead)
		{
			ShowBar(false, false);
		}
	}

	// 任务血条
	public void SetToBecomeMissionEnemy(bool yes)
	{
		ShowBar(_bEnable, false);

		// 非任务目标且非Boss的怪物血条需要隐藏
		_neededToHide = (yes == false && isBoss == false);

		// Only non-boss mission targets are enlarged to BigScale; bosses and other units go back
		// to OriginScale.
		if (yes == true && isBoss == false)
		{
			SetBarScale(HUDGameUI.BigScale);
		}
		else
		{
			SetBarScale(HUDGameUI.OriginScale);
		}
	}

	// 更新血条位置与朝向
	public void UpdateHPBarTexturePosition()
	{
		screenPos = gameUI.CountWorld2ScreenLocal(_transform.position);

		bool inLargeScreen = gameUI.InLargeScreen(screenPos);

		if (_hpBarTexture != null)
		{
			if (inLargeScreen)
			{
				_hpBarTexture.UpdatePosition(screenPos);
			}
			else if (lastInLargeScreen != inLargeScreen)
			{
				_hpBarTexture.SetPositionToOut();
			}

			lastInLargeScreen = inLargeScreen;
		}
	}

	public void UpdateHPBarTexturePositionMainPC()
	{
		// The bar moves only when the projected point is more than 15 units from its last
		// placement (squared length over 225): a shift of (10, 10) gives 200 and is ignored, while
		// (12, 10) gives 244 and moves it.
		screenPos = gameUI.CountWorld2ScreenLocal(_transform.position);

		if ((lastScreenPos - screenPos).sqrMagnitude > 15 * 15)
		{
			lastScreenPos = screenPos;
		}

		if (_hpBarTexture != null)
		{
			_hpBarTexture.UpdatePosition(lastScreenPos);
		}
	}

	// 存活值改变时更新血条
	public void UpdateValue(int iValue, int iMax)
	{
		if (_hpBarTexture != null)
		{
			_hpBarTexture.UpdateValue(iValue, iMax);

			_fTimePassed = 0f;
		}

		if (_bossHpBarTexture != null)
		{
			_bossHpBarTexture.UpdateValue(iValue, iMax);
		}
	}

	// 多少秒后隐藏血条
	public void HideAfterSeconds(float fSeconds)
	{
		// Also restarts the elapsed time.
		_fHideAfterSeconds = fSeconds;
		_fTimePassed = 0f;
	}

	public void SetNameOnly()
	{
		// Leaves only the name visible by blanking both bar sprite names, and keeps the bar
		// permanently shown; requires _hpBarTexture to be set.
		_neededToHide = false;
		_bEnable = isCountDown = true;
		_hpBarTexture._HPBar.spriteName = string.Empty;
		_hpBarTexture._HPBarBackground.spriteName = string.Empty;
	}

	// 修改护盾值
	public void UpdateResistBar(int iValue, int iMax)
	{
		if (_bossHpBarTexture)
		{ _bossHpBarTexture.UpdateResistBar(iValue, iMax); }
	}

	# region ARAM_Bar

	/// <summary>
	/// 设置血条占据的空间， 满HP时， 血条为这个数值的总长
	/// </summary>
	public void Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type type = HUDHPBarSprite.ARAM_Bar_Type.NORMAL)
	{
		if (_hpBarTexture != null)
		{
			_hpBarTexture.Add_ARAM_Type_Bar(type);
		}
	}

	/// <summary>
	/// 刷新满HP总长
	/// </summary>
	public void Update_ARAM_Type_MaxHp(int MaxHP)
	{
		if (_hpBarTexture != null)
		{
			_hpBarTexture.Update_ARAM_Type_MaxHp(MaxHP);
		}
		// Setting the ARAM max HP permanently enables the bar and exempts it from auto-hide until
		// Remove_ARAM_Type_Bar.
		ShowBar(true, true);
		_neededToHide = false;
	}

	/// <summary>
	/// 移除设置
	/// </summary>
	public void Remove_ARAM_Type_Bar()
	{
		if (_hpBarTexture != null)
		{
			_hpBarTexture.Remove_ARAM_Type_Bar();
		}
		_neededToHide = true;
	}
	#endregion

	public void RefreshHUDBuff()
	{
		if (_hpBarTexture != null)
		{
			_hpBarTexture.HUDBuff.Refresh();
		}

		if (_bossHpBarTexture != null)
		{
			_bossHpBarTexture.HUDBuff.Refresh();
		}
	}
}
