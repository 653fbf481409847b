using UnityEngine;

/// <summary>
/// A character's fighting numbers: HP, MP, UC, arrows, resist, the base and bonus attributes and
/// the values derived from them, and what its table rows say about how it looks and sounds.
/// </summary>
public class CharacterAttribute : MonoBehaviour
{
    public Game.CharIntAttr m_oriIntAttr = new Game.CharIntAttr();
    public Game.CharIntAttr m_bonusIntAttr = new Game.CharIntAttr();
    public Game.CharFloatAttr m_bonusFloatAttr = new Game.CharFloatAttr();
    public HeroData.ENormalAttackType m_eNormalAttackType;

    public int HeroID;
    public int MonsterID;
    public int NameID;
    public int Star;
    public int Score;
    public int Boss;
    public int ViewMode;
    public int RimColor;
    public Texture HeadTexture;
    public string HurtSFX;

    public int HP;
    public int MaxHP;
    public int MP;
    public int MaxMP;
    public int UC;
    public int MaxUC;
    public int Arrow;
    public int MaxArrow;
    public int Resist;
    public int MaxResist;
    public float ResistRecoverTime;
    public bool CanResist;

    public float AR;
    public float MR;
    public int AD;
    public int AP;
    public int HP_RECOVERY;
    public int MP_RECOVERY;
    public float AtkRange;
    public float AttackSpeed;
    public float MoveSpeed;
    public float BodySize;
    public float m_RecoilRate;
    public int hitSlowSpeed;
    public int hitSlowSpeedDuration;

    /// <summary>
    /// Reads the hero's or monster's rows and works out every value.
    /// </summary>
    public void Init(CharMaker.CharCreateData data, IController owner)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A summoned clone takes the summoner's numbers scaled by percent.
    /// </summary>
    public void InitCloneAttr(CharacterAttribute summoner, int percent)
    {
        throw new System.NotImplementedException();
    }

    public void CloneEquipAttr(CharacterAttribute source)
    {
        m_oriIntAttr.Clone(source.m_oriIntAttr);
        m_bonusIntAttr.Clone(source.m_bonusIntAttr);
        m_bonusFloatAttr.Clone(source.m_bonusFloatAttr);
    }

    public void SetHP(int hp)
    {
        HP = Mathf.Clamp(hp, 0, MaxHP);
    }

    public float GetHPPercentage()
    {
        return MaxHP > 0 ? (float)HP / MaxHP : 0f;
    }

    public float GetMPPercentage()
    {
        return MaxMP > 0 ? (float)MP / MaxMP : 0f;
    }

    public void SetHPPercentage(float percentage)
    {
        SetHP((int)(MaxHP * percentage));
    }

    public void SetMPPercentage(float percentage)
    {
        MP = Mathf.Clamp((int)(MaxMP * percentage), 0, MaxMP);
    }

    /// <summary>
    /// HP as a whole percent of MaxHP.
    /// </summary>
    public int HPPersent
    {
        get { return MaxHP > 0 ? HP * 100 / MaxHP : 0; }
    }

    /// <summary>
    /// MP as a whole percent of MaxMP.
    /// </summary>
    public int SPPersent
    {
        get { return MaxMP > 0 ? MP * 100 / MaxMP : 0; }
    }

    public void PlayHurtDisplay(IController owner)
    {
        throw new System.NotImplementedException();
    }
}
