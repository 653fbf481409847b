/*
 * Draws a boss health bar: a top bar for current health, a gray bar that drains toward it after a
 * delay, and an optional resist bar. Init fills the bars and hides the resist parts. UpdateValue
 * sets the top fill, as ten colored segments in world boss mode, starts the drain timer and shakes
 * the bar on loss. LateUpdate calls UpdateDiffAmount while the drain runs. When no drain is
 * pending and fighting has stopped, the owner is dead or the parent is inactive, the bar disables
 * itself. The resist slider is fed by UpdateResistBar, or held by ResistBarChargingEffect while
 * charging until it fills.
 */
using MExtensions;
using UnityEngine;

public class HUDBossHPBarSprite : HUDHPBarSprite
{
    public UISprite _TopBar;

    public UISprite _NextBar;

    public UISprite _SlowMotionBar;

    public Transform _Bars;

    public UIAnchor _BarAnchor;

    public int _currentMax;

    public int _currentValue;

    public UISprite _ResistBar;

    public UISlider _ResistBarSlider;

    public ShakeGameObject shakeEngine;

    public GameObject ResistFullEffect;

    public GameObject ResistChargingEffect;

    private UILabel bossname;

    /// <summary>
    /// Multiplier on the gray bar's drain step: 1 normally, and 2 once a world boss update has run.
    /// </summary>
    private int grayBarSpeed;

    /// <summary>
    /// The last top fill seen while shaking is on; it is used to shake only when the fill drops.
    /// </summary>
    private float lastTimeFillAmount;

    /// <summary>
    /// The control time after which the gray bar may start draining.
    /// </summary>
    private float DelayTimer;

    public Color[] hpColors = new Color[10];

    /// <summary>
    /// False while the charging effect drives the slider; in that state UpdateResistBar only checks
    /// for a full value.
    /// </summary>
    private bool canUpdateResistBar = true;

    public void Init(int MaxHP, string bossName, CharacterAttribute MonsterCharAttr)
    {
        this.grayBarSpeed = 1;
        if (this.shakeEngine == null)
        {
            this.shakeEngine = base.gameObject.AddComponent<ShakeGameObject>();
            this.shakeEngine.SetIsUI(this._Bars);
        }
        if (this._BarAnchor == null)
        {
            this._BarAnchor = this._Bars.gameObject.GetComponent<UIAnchor>();
        }
        base.transform.localScale = Vector3.one;
        // Passing false keeps this first update from shaking the bar.
        this.UpdateValue(MaxHP, MaxHP, false);
        this._TopBar.fillAmount = 1f;
        // Seeds the shake comparison, so the next drop is measured from full.
        this.lastTimeFillAmount = this._TopBar.fillAmount;
        this._SlowMotionBar.fillAmount = 1f;
        if (this.bossname == null)
        {
            this.bossname = this.m_pName.GetComponent<UILabel>();
        }
        if (this.bossname != null)
        {
            this.bossname.text = bossName;
        }
        if (this._ResistBar != null)
        {
            this._ResistBar.fillAmount = 1f;
            this._ResistBar.transform.parent.gameObject.SetActive(false);
        }
        if (this.ResistFullEffect != null)
        {
            this.ResistFullEffect.SetActive(false);
        }
        if (this.ResistChargingEffect != null)
        {
            this.ResistChargingEffect.SetActive(false);
        }
        if (this._ResistBarSlider != null)
        {
            this._ResistBarSlider.value = 1f;
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public override void ShowSprite(bool b)
    {
        base.gameObject.SetActive(b);
    }

    public override void UpdatePosition(Vector2 pos)
    {
    }

    public override void UpdateHUDBuffPosition()
    {
        Vector3 localPosition = Vector3.zero;
        // Puts the buff row at the top bar's left edge and at the top of the name label.
        localPosition.x = -this._TopBar.width * 0.5f;
        localPosition.y = this.m_pName.transform.localPosition.y + this.m_pName.height * 0.5f;
        this.HUDBuff.transform.localPosition = localPosition;
    }

    public void SetSelectorPosition(HUDBossHPSelector HUDBossHPSelector)
    {
        Vector3 localPosition = Vector3.zero;
        // The selector sits 30 units in from the bar's right edge and 30 units above the name's
        // top, offset by this bar's own y position in its parent.
        localPosition.x = this._TopBar.width * 0.5f - 30f;
        localPosition.y = this.m_pName.transform.localPosition.y + this.m_pName.height * 0.5f + base.transform.localPosition.y + 30f;
        HUDBossHPSelector.transform.localPosition = localPosition;
    }

    public void SetSelectBtnPosition(HUDSelectBtn HUDSelectBtn)
    {
        Vector3 localPosition = Vector3.zero;
        localPosition.x = this._TopBar.width * 0.5f - 30.1f;
        localPosition.y = this.m_pName.transform.localPosition.y + this.m_pName.height * 0.5f + base.transform.localPosition.y - 70.6f;
        HUDSelectBtn.transform.localPosition = localPosition;
    }

    /// <summary>
    /// Splits health into ten bars. The top bar shows what is left of the current bar, and its
    /// color comes from hpColors by how many bars are gone. Example: max 1000 and value 750 give
    /// perBar 100, (int)250 % 100 = 50, topFill 50, fill 0.5, colorIndex 2.5, index 2 and a next
    /// bar color at index 3.
    /// </summary>
    private void UpdateValueWorldBoss(int iValue2, int iMax2)
    {
        float value = (float)iValue2;
        float max = (float)iMax2;
        float barCount = 10f;
        float perBar = max / barCount;
        float topFill = perBar - (int)(max - value) % perBar;
        float barsLeft = value / perBar;
        float colorIndex = barCount - barsLeft;
        this._TopBar.fillAmount = value <= 0f ? 0f : topFill / perBar;
        // At zero health colorIndex is 10 and is clamped here to the last color; the next bar's
        // color is then left unchanged.
        int index = Mathf.Min((int)colorIndex, this.hpColors.Length - 1);
        this._TopBar.color = this.hpColors[index];
        if (colorIndex < barCount && index + 1 < this.hpColors.Length)
        {
            this._NextBar.color = this.hpColors[index + 1];
        }
    }

    public override void UpdateValue(int iValue, int iMax, bool bossBarShake = true)
    {
        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.WorldBoss))
        {
            this.grayBarSpeed = 2;
            this.UpdateValueWorldBoss(iValue, iMax);
        }
        else
        {
            this._TopBar.fillAmount = (float)iValue / (float)iMax;
        }
        // The drain starts once per gap, 1.6 control-time seconds after the hit that opens the
        // gap; further hits during the wait do not delay it.
        if (this._TopBar.fillAmount < this._SlowMotionBar.fillAmount && !this.isStartingDiffAmount)
        {
            this.isStartingDiffAmount = true;
            this.DelayTimer = PauseController.Instance.CtrlTime + 1.6f;
        }
        // lastTimeFillAmount follows any change, but only a drop shakes the bar.
        if (bossBarShake && this._TopBar.fillAmount != this.lastTimeFillAmount)
        {
            if (this._TopBar.fillAmount < this.lastTimeFillAmount)
            {
                this.shakeEngine.ShakeObject(false, true, 1, 0.00025f, 0.00025f);
            }
            this.lastTimeFillAmount = this._TopBar.fillAmount;
        }
    }

    public override void UpdateDiffAmount()
    {
        // Each call moves the gray bar down by 0.001 × grayBarSpeed, or ten times that when the
        // top bar is empty, and snaps it to the top bar once within 0.001. Example: a gap of 0.1
        // at speed 1 closes in about 100 calls.
        if (this.DelayTimer < PauseController.Instance.CtrlTime && this._TopBar.fillAmount < this._SlowMotionBar.fillAmount)
        {
            if (this._TopBar.fillAmount < 0.001f)
            {
                this._SlowMotionBar.fillAmount -= 0.01f * (float)this.grayBarSpeed;
            }
            else
            {
                this._SlowMotionBar.fillAmount -= 0.001f * (float)this.grayBarSpeed;
            }
            if (MCalculations.Abs(this._SlowMotionBar.fillAmount - this._TopBar.fillAmount) < 0.001f)
            {
                this._SlowMotionBar.fillAmount = this._TopBar.fillAmount;
            }
        }
        else if (this.isStartingDiffAmount && this._TopBar.fillAmount == this._SlowMotionBar.fillAmount)
        {
            this.isStartingDiffAmount = false;
        }
        else if (this._SlowMotionBar.fillAmount < this._TopBar.fillAmount)
        {
            this._SlowMotionBar.fillAmount = this._TopBar.fillAmount;
        }
    }

    public override void SetBarColor(HUDHPBarSprite.BarColor color)
    {
    }

    public void ToggleResistBar(bool yes)
    {
        if (this._ResistBar.transform.parent.gameObject.activeSelf != yes)
        {
            this._ResistBar.transform.parent.gameObject.SetActive(yes);
        }
    }

    /// <summary>
    /// Sets the slider to iValue over iMax. While charging, the value is ignored, except that
    /// reaching full ends the charge.
    /// </summary>
    public void UpdateResistBar(int iValue, int iMax)
    {
        if (!this.canUpdateResistBar)
        {
            if ((float)iValue / (float)iMax >= 1f)
            {
                this.PlayResistBarFullEffect();
            }
            return;
        }
        this._ResistBarSlider.value = (float)iValue / (float)iMax;
    }

    /// <summary>
    /// Called from LateUpdate; it drops the parent and owner references and hides the object. The
    /// public Disable override does nothing.
    /// </summary>
    private void _Disable()
    {
        this.canUpdatePos = false;
        base.enabled = false;
        this.parent = null;
        this.Owner = null;
        this.ShowSprite(false);
    }

    public override void Disable()
    {
    }

    public void PlayResistBarFullEffect()
    {
        if (this.ResistFullEffect == null || this.ResistChargingEffect == null || this._ResistBarSlider == null)
        {
            return;
        }
        if (this.ResistChargingEffect.activeSelf)
        {
            this.ResistChargingEffect.SetActive(false);
        }
        this._ResistBarSlider.value = 1f;
        if (base.gameObject.activeInHierarchy)
        {
            // Turning the effect off and on again restarts it, even if it is already showing.
            this.ResistFullEffect.SetActive(false);
            this.ResistFullEffect.SetActive(true);
        }
        // Hands the slider back to UpdateResistBar.
        this.canUpdateResistBar = true;
    }

    public void ResistBarChargingEffect(float timePass)
    {
        if (this.ResistFullEffect == null || this.ResistChargingEffect == null || this._ResistBarSlider == null)
        {
            return;
        }
        if (this.canUpdateResistBar)
        {
            this.canUpdateResistBar = false;
        }
        if (!this.ResistChargingEffect.activeSelf)
        {
            this.ResistChargingEffect.SetActive(true);
        }
        // timePass is used directly as the slider's progress, capped at 1, where the full effect
        // takes over.
        this._ResistBarSlider.value = timePass;
        if (this._ResistBarSlider.value >= 1f)
        {
            this._ResistBarSlider.value = 1f;
            this.PlayResistBarFullEffect();
        }
    }

    private void LateUpdate()
    {
        // Drains only during fighting. A pending drain skips the disable checks, so the bar stays
        // until the gray part catches up.
        if (this.isStartingDiffAmount && TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.FIGHTING)
        {
            this.UpdateDiffAmount();
        }
        else if (!this.isStartingDiffAmount && (TELRIRELMainController.Instance.State != TELRIRELMainController.GameState.FIGHTING || this.Owner.IsDead || !this.parent.gameObject.activeSelf))
        {
            this._Disable();
        }
    }

    private void OnEnable()
    {
        // Syncs the gray bar to the top bar, so a re-enabled bar shows no leftover gap.
        this._SlowMotionBar.fillAmount = this._TopBar.fillAmount;
        this.ResistFullEffect.SetActive(false);
    }
}
