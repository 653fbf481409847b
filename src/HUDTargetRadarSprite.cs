/*
 * A HUD marker that works in one of two modes, chosen by which references are assigned: a single
 * radar sprite, or a chest marker built from a sprite array with an optional text label. Awake
 * measures the marker and the screen centre to build a clamp rectangle, and UpdatePosition keeps
 * incoming positions inside it so the marker stays on screen. ShowSprite drives visibility through
 * _EnableSprites and ShowLabel. The statu field records whether sprites, the label or nothing is
 * shown, and SwitchLabel and ShowLabel read it before acting. SwitchSprite picks sprite names and
 * tints by using the RadarColor value as an array index.
 */
using UnityEngine;

public class HUDTargetRadarSprite : MonoBehaviour
{
	public enum RadarColor
	{
		Radar_RED,
		Radar_BLUE,
		Radar_GREEN,
		Radar_YELLOW,
		Radar_GEM
	}

	public enum RadarStatu
	{
		Off,
		Sprite,
		Label
	}

	public UISprite _RadarSprite;

	public GameObject _ChestSprite_Parent;

	public UISprite[] _ChestSprite;

	public GameObject _ChestLabel_Parent;

	public UILabel _ChestLabel;

	public UISprite _ChestLabelBackground;

	private UIPanel parentPanel;

	public GameObject _GemFlash;

	private HUDTargetRadarSprite.RadarColor _RadarColor;

	public TweenScale _tweenScale;

	public Transform _transform;

	private bool awaked;

	private string[] _SpriteName = new string[]
	{
		"HUD_p43",
		"HUD_p22b",
		"HUD_p22",
		"HUD_p13"
	};

	private string[] _ChestSpriteName = new string[]
	{
		"ID_UI_p35",
		"ID_UI_p38",
		"ID_UI_p37",
		"ID_UI_p36"
	};

	private Color[] _BackgroundColor = new Color[]
	{
		new Color(1f, 0.435f, 0f, 1f),
		new Color(1f, 0.251f, 0.251f, 1f)
	};

	private Vector2 _texSize = default(Vector2);

	private Vector2 _SafeScreen = default(Vector2);

	private Vector2 _ScreenCenter = default(Vector2);

	public HUDTargetRadarSprite.RadarStatu statu;

	public bool isActive
	{
		get
		{
			return this.awaked && base.enabled;
		}
	}

	private void OnDestroy()
	{
		this._RadarSprite = null;
		this._ChestLabel = null;
		MRelease.ClearAllObjectPoint<HUDTargetRadarSprite>(this);
	}

	public void Awake()
	{
		// The panel is looked up once and kept. _EnableSprites reparents sprites to it each time
		// visibility changes.
		if (this.parentPanel == null)
		{
			this.parentPanel = Scene3D.Scene3DInstance.GameUI.m_base.HUD_Screen.panel;
		}
		if (this._transform == null)
		{
			this._transform = base.transform;
		}
		// Radar mode wins when both are assigned. The chest branch runs only when no radar sprite
		// is set.
		if (this._RadarSprite)
		{
			this._RadarSprite.MakePixelPerfect();
			// MakePixelPerfect first resets the sprite to its native size, then the whole marker
			// is enlarged by 1.35.
			this._transform.localScale *= 1.35f;
			// Both margins come from the sprite height, giving a square margin. For example,
			// height 40 at scale 1 gives 24, and with ScreenCenter (640, 360) the clamp range
			// becomes ±616 by ±336.
			this._texSize.x = (float)this._RadarSprite.localSize.y * this._RadarSprite.transform.localScale.y * 0.6f;
			this._texSize.y = (float)this._RadarSprite.localSize.y * this._RadarSprite.transform.localScale.y * 0.6f;
			this._ScreenCenter = UIAutoResize.ScreenCenter;
			this._SafeScreen.x = this._ScreenCenter.x - this._texSize.x;
			this._SafeScreen.y = this._ScreenCenter.y - this._texSize.y;
		}
		else if (this._ChestSprite != null)
		{
			// Chest margin is half the first sprite's height. For example, 48 gives 24 on both
			// axes.
			this._texSize.x = (float)this._ChestSprite[0].localSize.y / 2f;
			this._texSize.y = (float)this._ChestSprite[0].localSize.y / 2f;
			this._ScreenCenter = UIAutoResize.ScreenCenter;
			this._SafeScreen.x = this._ScreenCenter.x - this._texSize.x;
			this._SafeScreen.y = this._ScreenCenter.y - this._texSize.y;
		}
		// The text is replaced only when localization returns something. The background is then
		// padded 165 px wider and made 2.5 times the label height.
		if (this._ChestLabel != null)
		{
			string text = Localization.Get("UI20342");
			if (!string.IsNullOrEmpty(text))
			{
				this._ChestLabel.text = text;
			}
			if (this._ChestLabelBackground != null)
			{
				this._ChestLabelBackground.width = this._ChestLabel.width + 165;
				this._ChestLabelBackground.height = (int)((float)this._ChestLabel.height * 2.5f);
			}
		}
		// Set last, because isActive and Radar2DPosition treat the marker as ready only after
		// this.
		this.awaked = true;
	}

	public void SetSpecChestLabel()
	{
		// The same sizing as in Awake with another text key. The background is recomputed because
		// the label size follows its text.
		if (this._ChestLabel != null)
		{
			string text = Localization.Get("UI20343");
			if (!string.IsNullOrEmpty(text))
			{
				this._ChestLabel.text = text;
			}
			if (this._ChestLabelBackground != null)
			{
				this._ChestLabelBackground.width = this._ChestLabel.width + 165;
				this._ChestLabelBackground.height = (int)((float)this._ChestLabel.height * 2.5f);
			}
		}
	}

	public void UpdatePosition(Vector2 pos, Vector2 vector)
	{
		if (this._RadarSprite != null)
		{
			// Clamps to ±_SafeScreen so the whole marker, not just its centre, stays inside the
			// screen.
			pos.x = Mathf.Clamp(pos.x, -this._SafeScreen.x, this._SafeScreen.x);
			pos.y = Mathf.Clamp(pos.y, -this._SafeScreen.y, this._SafeScreen.y);
		}
		else if (this._ChestSprite != null)
		{
			pos.x = Mathf.Clamp(pos.x, -this._SafeScreen.x, this._SafeScreen.x);
			pos.y = Mathf.Clamp(pos.y, -this._SafeScreen.y, this._SafeScreen.y);
			// In chest mode a zero direction returns early, so the position is left unchanged for
			// that call.
			if (vector == Vector2.zero)
			{
				return;
			}
			// Turns the parent of the first chest sprite so its up axis points along the
			// direction.
			this._ChestSprite[0].transform.parent.up = vector.normalized;
		}
		this._transform.localPosition = new Vector3(pos.x, pos.y, 0f);
	}

	public Vector3 Radar2DPosition
	{
		get
		{
			// Before Awake, _transform may still be unassigned, so the component's own transform
			// is used.
			if (this.awaked)
			{
				return this._transform.position;
			}
			return base.transform.position;
		}
	}

	public void SwitchLabel(bool toLabel)
	{
		HUDTargetRadarSprite.RadarStatu radarStatu = (!toLabel) ? HUDTargetRadarSprite.RadarStatu.Sprite : HUDTargetRadarSprite.RadarStatu.Label;
		// Acts only while something is shown (not Off), when the mode actually changes, and when
		// both parents exist. It then activates exactly one of the two parents.
		if (this.statu != HUDTargetRadarSprite.RadarStatu.Off && this.statu != radarStatu && this._ChestSprite_Parent != null && this._ChestLabel_Parent != null)
		{
			this.statu = radarStatu;
			this._ChestSprite_Parent.SetActive(this.statu == HUDTargetRadarSprite.RadarStatu.Sprite);
			this._ChestLabel_Parent.SetActive(this.statu == HUDTargetRadarSprite.RadarStatu.Label);
		}
	}

	private void ShowLabel(bool show)
	{
		// Does nothing while sprites are shown. Inside ShowSprite(true), _EnableSprites has
		// already set Sprite, so this call changes nothing there.
		if (this.statu != HUDTargetRadarSprite.RadarStatu.Sprite)
		{
			HUDTargetRadarSprite.RadarStatu radarStatu = (!show) ? HUDTargetRadarSprite.RadarStatu.Off : HUDTargetRadarSprite.RadarStatu.Label;
			if (this._ChestLabel_Parent != null)
			{
				// The second test re-applies Off when the state already says Off but the label
				// parent is still active.
				if (this.statu != radarStatu || (this.statu == HUDTargetRadarSprite.RadarStatu.Off && !this._ChestLabel_Parent.activeSelf))
				{
					this.statu = radarStatu;
					this._ChestLabel_Parent.SetActive(this.statu == HUDTargetRadarSprite.RadarStatu.Label);
				}
			}
		}
	}

	public void ShowSprite(bool b)
	{
		// Parks the marker off screen before disabling, so a hidden marker leaves no stale
		// position.
		if (!b)
		{
			this._transform.localPosition = HUDGameUI.OutScreenPos;
		}
		this._EnableSprites(b);
		this.ShowLabel(b);
		// Disabling the component also makes isActive false.
		base.enabled = b;
		if (this._GemFlash)
		{
			this._GemFlash.SetActive(b);
		}
	}

	public void SwitchSprite(HUDTargetRadarSprite.RadarColor rc)
	{
		this._RadarColor = rc;
		if (this._RadarSprite)
		{
			this._RadarSprite.spriteName = this._SpriteName[(int)rc];
			if (this._RadarColor != HUDTargetRadarSprite.RadarColor.Radar_RED)
			{
				// Non-red radar sprites are forced to 32×32, while red keeps its current
				// dimensions.
				this._RadarSprite.SetDimensions(32, 32);
			}
		}
		else if (this._ChestSprite != null)
		{
			// Index 1 holds the icon and index 0 the tinted background. Yellow gets the second
			// background colour and every other colour the first.
			this._ChestSprite[1].spriteName = this._ChestSpriteName[(int)rc];
			if (rc == HUDTargetRadarSprite.RadarColor.Radar_YELLOW)
			{
				this._ChestSprite[0].color = this._BackgroundColor[1];
			}
			else
			{
				this._ChestSprite[0].color = this._BackgroundColor[0];
			}
		}
	}

	private void _EnableSprites(bool yes)
	{
		// Enabling forces the state to Sprite, while disabling keeps the previous state.
		this.statu = ((!yes) ? this.statu : HUDTargetRadarSprite.RadarStatu.Sprite);
		if (this._RadarSprite != null)
		{
			this._RadarSprite.SetDirectParent(this.parentPanel);
			this._RadarSprite.enabled = yes;
		}
		else
		{
			// Reached whenever no radar sprite is assigned, so _ChestSprite must be set by then.
			int i = 0;
			int num = this._ChestSprite.Length;
			while (i < num)
			{
				this._ChestSprite[i].SetDirectParent(this.parentPanel);
				this._ChestSprite[i].enabled = yes;
				i++;
			}
		}
	}
}
