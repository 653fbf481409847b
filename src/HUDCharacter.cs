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

    /// <summary>
    /// Seconds a portrait waits after a change before it can be changed to again.
    /// </summary>
    public float ChangeCDTime = 3f;

    /// <summary>
    /// When the dead timer and the change cooldown end (0 when none runs), what runs at the
    /// cooldown's end, the cooldown's fill, the entrance display, the UC flames and effects.
    /// </summary>
    private float m_fDeadEnd;
    private float m_fCDEnd;
    private System.Action m_OnCDEnd;
    public UISprite cdMask;
    public GameObject enterDisplay;
    public GameObject[] ucFlames = new GameObject[0];
    public GameObject ucFullEffect;
    public GameObject ucPlusEffect;
    public UITexture[] worldBossIcons = new UITexture[0];
    public UILabel[] worldBossIconLabels = new UILabel[0];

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
        AddOnClickAction(() => m_State._ChangeMethod(buttonIndex));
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
        m_bDead = dead;
        if (dead)
            ChangeButtonColor_Gray();
        else
        {
            ResetDeadTime();
            if (!m_bCD)
                ChangeButtonColor_White();
        }
    }

    public void StartDeadTimer(float duration)
    {
        m_fDeadEnd = Time.time + duration;
    }

    public void ResetDeadTime()
    {
        m_fDeadEnd = 0f;
    }

    /// <summary>
    /// Starts the change cooldown; onEnd runs when it is over.
    /// </summary>
    public void StartCDTimer(System.Action onEnd)
    {
        m_bCD = true;
        m_OnCDEnd = onEnd;
        m_fCDEnd = Time.time + ChangeCDTime;
        ChangeButtonColor_Gray();
    }

    public void ResetCD()
    {
        // A portrait that has just been changed away from waits its cooldown.
        StartCDTimer(null);
    }

    public void EnterDisplay(bool value)
    {
        if (enterDisplay != null)
            enterDisplay.SetActive(value);
    }

    public void InstantiateEnterDisplay(Object prefab)
    {
        if (enterDisplay != null)
            Destroy(enterDisplay);
        enterDisplay = NGUITools.AddChild(gameObject, prefab as GameObject);
        enterDisplay.SetActive(false);
    }

    public void RefreshLabelRotation()
    {
        // The labels stay upright whatever the portrait's rotation.
        foreach (UILabel label in new[] { hpLabel, mpLabel, ucLabel, aiLabel })
        {
            if (label != null)
                label.transform.rotation = Quaternion.identity;
        }
    }

    public void CheckIconState()
    {
        // A world boss buff icon shows while its count is above zero, with its texture and count.
        for (int i = 0; i < worldBossIcons.Length && i < worldBossIconCount.Length; i++)
        {
            worldBossIcons[i].gameObject.SetActive(worldBossIconCount[i] > 0);
            worldBossIcons[i].mainTexture = worldBossIconTexture[i];
            if (i < worldBossIconLabels.Length)
                worldBossIconLabels[i].text = worldBossIconCount[i] > 1 ? worldBossIconCount[i].ToString() : string.Empty;
        }
    }

    public void ToggleAllUCFlame(bool yes)
    {
        for (int i = 0; i < ucFlames.Length; i++)
        {
            if (ucFlames[i] != null)
                ucFlames[i].SetActive(yes);
        }
    }

    public void ToggleUCFullEffect(bool yes)
    {
        if (ucFullEffect != null)
            ucFullEffect.SetActive(yes);
    }

    public void ToggleUCPlusEffect(bool yes)
    {
        if (ucPlusEffect != null)
            ucPlusEffect.SetActive(yes);
    }

    void Update()
    {
        if (m_fDeadEnd > 0f && Time.time >= m_fDeadEnd)
        {
            m_fDeadEnd = 0f;
        }
        if (m_bCD)
        {
            if (cdMask != null)
                cdMask.fillAmount = Mathf.Clamp01((m_fCDEnd - Time.time) / ChangeCDTime);
            if (Time.time >= m_fCDEnd)
            {
                m_bCD = false;
                if (!m_bDead)
                    ChangeButtonColor_White();
                System.Action onEnd = m_OnCDEnd;
                m_OnCDEnd = null;
                if (onEnd != null)
                    onEnd();
            }
        }
    }
}
