/*
 * Shows the result screen after a world boss fight. Init plays the experience sound and reads the
 * clear data from the world boss manager. It fills the hero icon, boss image and name, and the
 * final kill rewards when the player landed the kill. Update then counts the damage label up to
 * the damage dealt. Once the count finishes, it shows the boss info, swaps the experience sound
 * for the boss sound and, through SetBossInfor, drains the HP bar from the old HP toward the new
 * HP.
 */
using UnityEngine;

public class UIClearBoss : CUIWindow
{
    public GameObject finalKilledObject;
    public UILabel damageLabel;
    public HeadIcon heroIcon;
    public UITexture bossTexture;
    public UILabel bossNameLabel;
    public UILabel bossNameLabel2;
    public UILabel bossHPLabel;
    public UISprite bossHPSprite;
    public GameObject topRight;
    public GameObject bossinfo;

    /// <summary>
    /// Animated values: displayed damage starts at 0, and displayed HP starts at ClearData.HPOld in
    /// Init.
    /// </summary>
    int tempDamage = 0;
    float tempBossHP = 0;

    bool isInit = false;

    bool isCountDamage = false;

    public ItemSlot[] _ItemSlot;
    private AudioObject m_SoundExp = null;
    private AudioObject m_SoundBoss = null;

    bool isPlayBossSound = false;

    void StopSoundEXP()
    {
        if (m_SoundExp != null)
        {
            m_SoundExp.Stop();
            m_SoundExp = null;
        }
    }
    void StopSoundBoss()
    {
        if (m_SoundBoss != null)
        {
            m_SoundBoss.Stop();
            m_SoundBoss = null;
        }
    }

    public void Init()
    {
        topRight.SetActiveSafe(true);

        m_SoundExp = Singleton<GameSoundManager>.Instance.PlaySoundUI("ui_Exp", 0, false);

        // Update does nothing until this is set.
        isInit = true;

        WorldBossManager manager = Singleton<MainPlayer>.Instance.worldBossManager;

        if (manager.ClearData != null)
        {
            tempBossHP = manager.ClearData.HPOld;

            heroIcon.Init(CommonData.Instance.HeroIDtoIcon(System.Convert.ToInt32(Singleton<MainPlayer>.Instance.IconHero)));
            // The texture path is built from the boss ID; Resources.Load returns null when no
            // asset exists there, and the as cast keeps null.
            bossTexture.mainTexture = Resources.Load("UILocal/Texture/2D_BOSS_" + manager.BossData.BossID) as Texture;
            bossNameLabel.text = Localization.Get(CommonData.Instance.mWorldBossClinetSetting.GetValue<string>(manager.BossData.BossID, "BossName"));

            bossNameLabel2.text = bossNameLabel.text;

            CheckFinalKill();
        }
    }

    void Update()
    {
        if (isInit)
        {
            WorldBossManager manager = Singleton<MainPlayer>.Instance.worldBossManager;

            if (manager.ClearData != null)
            {

                // Each frame adds frame time × (Damage + 1), cast to int, so the increment is
                // Damage + 1 per second scaled by frame time, with fractions dropped each frame
                // and never less than 1.
                if (tempDamage < manager.ClearData.Damage)
                {
                    // With Damage 1000 at 60 frames per second, each frame adds int(0.0167 × 1001)
                    // = 16, so the count reaches 1000 in about 63 frames.
                    tempDamage += Mathf.Max(1, (int)(Time.deltaTime * (1 + manager.ClearData.Damage)));
                    damageLabel.text = tempDamage.ToString();
                }
                else
                {
                    damageLabel.text = manager.ClearData.Damage.ToString();
                    isCountDamage = true;

                    bossinfo.SetActiveSafe(true);

                    StopSoundEXP();
        

                    // The boss sound starts only once, although this branch runs on every frame
                    // after the count finishes.
                    if (!isPlayBossSound)
                    {
                        m_SoundBoss = Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_BOSS_BossInfo", 0, false);
                        isPlayBossSound = true;
                    }
                }
            }
        }

        if (isCountDamage)
        {
            // HP drains only while the displayed value is above HPNew; the last step can go below
            // it before draining stops.
            if (tempBossHP > Singleton<MainPlayer>.Instance.worldBossManager.ClearData.HPNew)
            {
                SetBossInfor();


            }
        }

    }

    void SetBossInfor()
    {
        float newHP = Singleton<MainPlayer>.Instance.worldBossManager.ClearData.HPNew;

        // Drains at Damage + 1 HP per second, the same rate as the damage count-up.
        tempBossHP -= Time.deltaTime * (1 + Singleton<MainPlayer>.Instance.worldBossManager.ClearData.Damage);

        float percent = tempBossHP / Singleton<MainPlayer>.Instance.worldBossManager.BossData.BossAllHP * 100;

        if (percent <= 0)
        {
            percent = 0;
        }

        // Keeps values such as 99.6 from rounding to 100 in the f0 label, so 100% shows only at
        // full HP.
        if (percent < 100 && percent > 99)
        {
            percent = 99;
        }

        bossHPSprite.fillAmount = percent / 100;
        bossHPLabel.text = (percent).ToString("f0") + "%/" + "100%";

        // Above 66 percent the bar is green, above 33 amber, otherwise red.
        if (percent > 66)
        {
            bossHPSprite.color = new Color(0, 255, 0);
        }
        else if (percent > 33)
        {
            bossHPSprite.color = new Color(255, 190, 0);
        }
        else
        {
            bossHPSprite.color = new Color(255, 0, 0);
        }
    }

    void CheckFinalKill()
    {
        if (Singleton<MainPlayer>.Instance.worldBossManager.ClearData.KillerID == Singleton<MainPlayer>.Instance.AccountID)
        {
            finalKilledObject.SetActiveSafe(true);
            // The break after index 4 caps the rewards shown at five, so _ItemSlot must hold at
            // least five slots or as many as the list has, whichever is smaller.
            for (int i = 0; i < Singleton<MainPlayer>.Instance.worldBossManager.ClearData.KillerReward.Count; i++)
            {
                _ItemSlot[i].gameObject.SetActiveSafe(true);
                _ItemSlot[i].SetItem(Singleton<MainPlayer>.Instance.worldBossManager.ClearData.KillerReward[i], true);

                if (i >= 4)
                {
                    break;
                }
            }
        }
    }

    public override void Initialize()
    {
        Init();
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/Boss/UIClearBoss";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
