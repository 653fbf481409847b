using UnityEngine;

/// <summary>
/// The layer of the battle HUD that holds the HP bars, boss bars, radars and sub names of the
/// characters, made from the prefabs HUDBasePage hands in.
/// </summary>
public class HUDScreen : MonoBehaviour
{
    public GameObject _PrefTargetRadarTexture;
    public GameObject _PrefChestRadarTexture;
    public GameObject _PrefHPBarTexture;
    public GameObject _PrefBossHPBarTexture;

    /// <summary>
    /// Panel the bars and radars draw on.
    /// </summary>
    public UIPanel panel;

    /// <summary>
    /// Name labels taken back for reuse.
    /// </summary>
    readonly System.Collections.Generic.Stack<UILabel> m_SubNames = new System.Collections.Generic.Stack<UILabel>();

    UIPanel _Panel
    {
        get
        {
            if (panel == null)
                panel = (UIPanel)GetComponentInParent(typeof(UIPanel));
            return panel;
        }
    }

    public void RegisterHPBar(Influence influence, HUDHPBar hpBar, string name, bool hasName, bool setScreen)
    {
        // A bar keeps its sprite once it has one; a new one is made from the HP bar prefab.
        if (hpBar._hpBarTexture == null)
        {
            hpBar._hpBarObject = NGUITools.AddChild(gameObject, _PrefHPBarTexture);
            hpBar._hpBarTexture = hpBar._hpBarObject.GetComponent<HUDHPBarSprite>();
            hpBar._hpBarTexture.parentPanel = _Panel;
        }
        if (setScreen)
            hpBar.SetHUDScreen(this);
        if (hasName)
            UpdateSubName(hpBar, name);
    }

    public void RegisterBossHPBar(Influence influence, HUDHPBar hpBar, string name, bool hasName, bool setScreen)
    {
        if (hpBar._bossHpBarTexture == null)
        {
            hpBar._bossHpBarObject = NGUITools.AddChild(gameObject, _PrefBossHPBarTexture);
            hpBar._bossHpBarTexture = hpBar._bossHpBarObject.GetComponent<HUDBossHPBarSprite>();
            hpBar._bossHpBarTexture.parentPanel = _Panel;
        }
        if (setScreen)
            hpBar.SetHUDScreen(this);
    }

    public void RegisterRadar(HUDTargetRadar2 radar)
    {
        radar.SetHUDScreen(this);
        if (radar.radarSprite == null)
        {
            radar.radarSprite = NGUITools.AddChild(gameObject, _PrefTargetRadarTexture);
            radar.radarSprite.SetActive(false);
        }
    }

    public void UpdateSubName(HUDHPBar hpBar, string name)
    {
        HUDHPBarSprite sprite = hpBar._hpBarTexture;
        if (sprite == null)
            return;
        if (sprite.m_pName == null)
        {
            sprite.m_pName = m_SubNames.Count > 0 ? m_SubNames.Pop() : NGUITools.AddChild(gameObject).AddComponent<UILabel>();
            sprite.m_pName.gameObject.SetActive(true);
        }
        sprite.m_pName.text = name;
    }

    /// <summary>
    /// Takes back a name label for reuse; the reference is cleared.
    /// </summary>
    public void PoolSubName(ref UILabel label)
    {
        if (label == null)
            return;
        label.text = string.Empty;
        label.gameObject.SetActive(false);
        m_SubNames.Push(label);
        label = null;
    }
}
