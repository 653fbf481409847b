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

    public void RegisterHPBar(Influence influence, HUDHPBar hpBar, string name, bool hasName, bool setScreen)
    {
        throw new System.NotImplementedException();
    }

    public void RegisterBossHPBar(Influence influence, HUDHPBar hpBar, string name, bool hasName, bool setScreen)
    {
        throw new System.NotImplementedException();
    }

    public void RegisterRadar(HUDTargetRadar2 radar)
    {
        throw new System.NotImplementedException();
    }

    public void UpdateSubName(HUDHPBar hpBar, string name)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Takes back a name label for reuse; the reference is cleared.
    /// </summary>
    public void PoolSubName(ref UILabel label)
    {
        throw new System.NotImplementedException();
    }
}
