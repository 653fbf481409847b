using UnityEngine;

/// <summary>
/// Portrait button of one team member in the battle HUD: head texture, HP, MP and UC bars with
/// their values, formation icon, death and change cooldowns, and the world boss buff icons.
/// </summary>
public class HUDCharacter : HUDButton
{
    public UISprite hp;
    public UISprite mp;
    public UISprite uc;
    public UILabel hpLabel;
    public UILabel mpLabel;
    public UILabel ucLabel;
    public UILabel aiLabel;
    public UISprite tvtIcon;

    public int[] worldBossIconCount = new int[3];
    public Texture[] worldBossIconTexture = new Texture[3];

    /// <summary>
    /// Button slot of the portrait, or -1 when it has none.
    /// </summary>
    public int buttonIndex = -1;

    private HUDCharacterState m_State = null;
    private bool m_bFriend = false;
    private bool m_bDead = false;
    private bool m_bCD = false;

    public int HPAmount { get; private set; }
    public int MPAmount { get; private set; }
    public int UCAmount { get; private set; }

    /// <summary>
    /// A portrait can be switched to while its member is alive and off cooldown.
    /// </summary>
    public bool CanChangePC
    {
        get { return !m_bDead && !m_bCD; }
    }

    public void Initialize(HUDCharacterState state, UIPanel parentPanel, bool friend)
    {
        m_State = state;
        m_bFriend = friend;
        Init(parentPanel, true, true);
    }

    public void SetButton(int index)
    {
        buttonIndex = index;
    }

    public void SetTvTIcon(string spriteName)
    {
        tvtIcon.spriteName = spriteName;
    }

    /// <summary>
    /// Shows the head texture; a size of -1 keeps the widget's size.
    /// </summary>
    public void SetTexture(Texture texture, int width, int height)
    {
        foregroundTexture.mainTexture = texture;
        if (width >= 0)
        {
            foregroundTexture.width = width;
        }
        if (height >= 0)
        {
            foregroundTexture.height = height;
        }
    }

    public void SetHP(float fillAmount)
    {
        hp.fillAmount = fillAmount;
    }

    public void SetMP(float fillAmount)
    {
        mp.fillAmount = fillAmount;
    }

    public void SetUC(float fillAmount)
    {
        uc.fillAmount = fillAmount;
    }

    public void SetHPLabel(int amount, int maxAmount)
    {
        HPAmount = amount;
        if (hpLabel != null)
        {
            hpLabel.text = amount + "/" + maxAmount;
        }
    }

    public void SetMPLabel(int amount, int maxAmount)
    {
        MPAmount = amount;
        if (mpLabel != null)
        {
            mpLabel.text = amount + "/" + maxAmount;
        }
    }

    public void SetUCLabel(int amount, int maxAmount)
    {
        UCAmount = amount;
        if (ucLabel != null)
        {
            ucLabel.text = amount + "/" + maxAmount;
        }
    }

    public void SetAILabel(string text, Color colour)
    {
        aiLabel.text = text;
        aiLabel.color = colour;
    }

    public void ChangeButtonColor_White()
    {
        SetForegroundColor(Color.white);
    }

    public void ChangeButtonColor_Gray()
    {
        SetForegroundColor(Color.gray);
    }

    public void SetSceneEnabling(bool enable)
    {
        SetEnable(enable);
    }

    public void SetDead(bool dead)
    {
        throw new System.NotImplementedException();
    }

    public void StartDeadTimer(float duration)
    {
        throw new System.NotImplementedException();
    }

    public void ResetDeadTime()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Starts the change cooldown; onEnd runs when it is over.
    /// </summary>
    public void StartCDTimer(System.Action onEnd)
    {
        throw new System.NotImplementedException();
    }

    public void ResetCD()
    {
        throw new System.NotImplementedException();
    }

    public void EnterDisplay(bool value)
    {
        throw new System.NotImplementedException();
    }

    public void InstantiateEnterDisplay(Object prefab)
    {
        throw new System.NotImplementedException();
    }

    public void RefreshLabelRotation()
    {
        throw new System.NotImplementedException();
    }

    public void CheckIconState()
    {
        throw new System.NotImplementedException();
    }

    public void ToggleAllUCFlame(bool yes)
    {
        throw new System.NotImplementedException();
    }

    public void ToggleUCFullEffect(bool yes)
    {
        throw new System.NotImplementedException();
    }

    public void ToggleUCPlusEffect(bool yes)
    {
        throw new System.NotImplementedException();
    }
}
