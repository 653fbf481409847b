/*
 * Init builds the component from either a hero or an enemy entry. Both paths come down to one
 * ItemAttribute dictionary adjusted by Hero.GetFixedAttrForPower, whose entries are copied into
 * the plain fields and into m_oriIntAttr. HP and MP then start full, UC empty and Resist at its
 * maximum. InitCloneAttr and CloneEquipAttr later overwrite parts of that state from another
 * character. The percentage helpers return 0 when the maximum is 0, so they never divide by zero.
 */
using UnityEngine;

/// <summary>
/// A character's fighting numbers: HP, MP, UC, arrows, resist, the base and bonus attributes and
/// the values derived from them, and what its table rows say about how it looks and sounds.
/// </summary>
public class CharacterAttribute : MonoBehaviour
{
    /// <summary>
    /// m_oriIntAttr holds the base values that Init writes. Init resets the two bonus sets to new
    /// empty ones, and here only CloneEquipAttr fills them.
    /// </summary>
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

    /// <summary>
    /// SetHP keeps HP within 0 to MaxHP, but a direct write to HP is not clamped.
    /// </summary>
    public int HP;
    public int MaxHP;
    public int MaxMP;
    public int MaxUC;
    /// <summary>
    /// The MP and UC setters cap only the top, so a negative value is stored as given.
    /// </summary>
    private int m_MP;
    private int m_UC;

    /// <summary>
    /// MP and UC stop at their maximum: the UC skill wants a full gauge (UC == MaxUC).
    /// </summary>
    public int MP
    {
        get { return m_MP; }
        // The cap uses the current MaxMP, so MaxMP must be set before MP; Init sets it first and
        // MP last.
        set { m_MP = Mathf.Min(value, MaxMP); }
    }

    public int UC
    {
        get { return m_UC; }
        set { m_UC = Mathf.Min(value, MaxUC); }
    }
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
        // New attribute sets drop whatever an earlier Init or a clone copy left behind.
        m_oriIntAttr = new Game.CharIntAttr();
        m_bonusIntAttr = new Game.CharIntAttr();
        m_bonusFloatAttr = new Game.CharFloatAttr();
        System.Collections.Generic.Dictionary<ItemAttribute, int> attr;
        // A non-null Hero takes the hero path; otherwise data.EnemyInfo is read and must be
        // present.
        if (data.Hero != null)
        {
            Hero hero = data.Hero;
            // The row is looked up by the hero's ID and rank and supplies the attack range and
            // move speed.
            HeroAttribute row = new HeroAttribute(hero.m_iHeroID, hero.m_iRank);
            HeroID = hero.m_iHeroID;
            MonsterID = 0;
            Star = hero.m_iStar;
            Boss = 0;
            m_eNormalAttackType = hero.m_HeroData.m_eNormalAttackType;
            BodySize = hero.m_HeroData.m_fBodySize;
            hitSlowSpeed = hero.m_HeroData.m_iHitSlowSpeed;
            hitSlowSpeedDuration = hero.m_HeroData.m_iHitSlowSpeedDuration;
            // Resources.Load returns null when no asset exists at the path, which leaves
            // HeadTexture null.
            HeadTexture = Resources.Load("Texture/Icon/" + hero.m_HeroData.m_iIconName) as Texture;
            attr = Hero.GetFixedAttrForPower(hero.m_HeroData.m_eMainAttr, hero.GetAttrbuteDict(true));
            AtkRange = row.m_fAttackRange;
            MoveSpeed = row.m_MoveSpeed;
            // Heroes get a resist maximum of 0, so CanResist ends up false for them.
            MaxResist = 0;
        }
        else
        {
            // A monster's main attributes grow with its level from its race's base.
            Game.EnemyInfo enemy = data.EnemyInfo;
            Game.MonsterInfo info = enemy.m_MonsterInfo;
            HeroID = 0;
            MonsterID = enemy.m_MonsterID;
            Boss = enemy.m_Boss;
            Score = enemy.m_Score;
            ViewMode = enemy.m_ViewMode;
            RimColor = enemy.m_RimColor;
            BodySize = 1f;
            // Level 1 or below gives no growth. Example: level 5 gives grow 4, so Str 10 with
            // StrUp 2.5 becomes 10 + (int)10.0 = 20.
            int grow = Mathf.Max(0, info.m_Level - 1);
            attr = new System.Collections.Generic.Dictionary<ItemAttribute, int>();
            // The cast truncates the whole product, not the per-level rate, so fractional growth
            // still adds up over the levels.
            attr[ItemAttribute.Str] = info.m_Str + (int)(info.m_StrUp * grow);
            // The Dex entry is filled from m_Agi and is later stored as AGI.
            attr[ItemAttribute.Dex] = info.m_Agi + (int)(info.m_AgiUp * grow);
            attr[ItemAttribute.Int] = info.m_Int + (int)(info.m_IntUp * grow);
            attr[ItemAttribute.Vit] = info.m_Vit + (int)(info.m_VitUp * grow);
            attr = Hero.GetFixedAttrForPower(info.m_eMainAttr, attr);
            AtkRange = info.m_AtkRange;
            MoveSpeed = info.m_MoveSpeed;
            MaxResist = info.m_MaxResist;
        }

        // _Get gives 0 for any key the dictionary lacks, so a missing stat becomes 0 rather than
        // an error.
        MaxHP = _Get(attr, ItemAttribute.HP);
        MaxMP = _Get(attr, ItemAttribute.MP);
        AD = _Get(attr, ItemAttribute.AD);
        AP = _Get(attr, ItemAttribute.AP);
        AR = _Get(attr, ItemAttribute.AR);
        MR = _Get(attr, ItemAttribute.MR);
        HP_RECOVERY = _Get(attr, ItemAttribute.HP_Restore);
        MP_RECOVERY = _Get(attr, ItemAttribute.MP_Restore);
        // Attack speed is kept in ten-thousandths of the normal speed (HeroAttrAS 10000 is the
        // normal speed); a character with none attacks at the normal speed.
        int attackSpeed = _Get(attr, ItemAttribute.AS);
        // Example: 12000 gives 1.2; a negative stored value is treated like 0.
        AttackSpeed = (attackSpeed > 0 ? attackSpeed : 10000) * 0.0001f;
        // The UC cap is fixed at 100 for every character, whatever the tables hold.
        MaxUC = 100;

        // ori is the same object as m_oriIntAttr, so these calls fill the set created at the top
        // of Init.
        Game.CharIntAttr ori = m_oriIntAttr;
        ori.SetValue(Game.CharIntAttr.AttrType.MaxHP, MaxHP);
        ori.SetValue(Game.CharIntAttr.AttrType.MaxMP, MaxMP);
        ori.SetValue(Game.CharIntAttr.AttrType.MaxUC, MaxUC);
        ori.SetValue(Game.CharIntAttr.AttrType.STR, _Get(attr, ItemAttribute.Str));
        ori.SetValue(Game.CharIntAttr.AttrType.AGI, _Get(attr, ItemAttribute.Dex));
        ori.SetValue(Game.CharIntAttr.AttrType.INT, _Get(attr, ItemAttribute.Int));
        ori.SetValue(Game.CharIntAttr.AttrType.VIT, _Get(attr, ItemAttribute.Vit));
        ori.SetValue(Game.CharIntAttr.AttrType.HP_RECOVER, HP_RECOVERY);
        ori.SetValue(Game.CharIntAttr.AttrType.MP_RECOVER, MP_RECOVERY);
        ori.SetValue(Game.CharIntAttr.AttrType.ARP, _Get(attr, ItemAttribute.AD_Penetrate));
        ori.SetValue(Game.CharIntAttr.AttrType.MRP, _Get(attr, ItemAttribute.AP_Penetrate));
        ori.SetValue(Game.CharIntAttr.AttrType.CRI, _Get(attr, ItemAttribute.Crit));
        ori.SetValue(Game.CharIntAttr.AttrType.CR, _Get(attr, ItemAttribute.CR));
        ori.SetValue(Game.CharIntAttr.AttrType.CRIADDamage, _Get(attr, ItemAttribute.AD_Crit_Damage));
        ori.SetValue(Game.CharIntAttr.AttrType.CRIAPDamage, _Get(attr, ItemAttribute.AP_Crit_Damage));
        ori.SetValue(Game.CharIntAttr.AttrType.AD, AD);
        ori.SetValue(Game.CharIntAttr.AttrType.ADLifeSteal, _Get(attr, ItemAttribute.AD_Life_Steal));
        ori.SetValue(Game.CharIntAttr.AttrType.AP, AP);
        ori.SetValue(Game.CharIntAttr.AttrType.APLifeSteal, _Get(attr, ItemAttribute.AP_Life_Steal));
        ori.SetValue(Game.CharIntAttr.AttrType.HPRecoverPerKill, _Get(attr, ItemAttribute.R_HP_Per_Kill));
        ori.SetValue(Game.CharIntAttr.AttrType.MPRecoverPerKill, _Get(attr, ItemAttribute.R_MP_Per_Kill));
        ori.SetValue(Game.CharIntAttr.AttrType.MaxResist, MaxResist);

        // The order matters: the MP setter caps at MaxMP, which is set above.
        HP = MaxHP;
        MP = MaxMP;
        UC = 0;
        Resist = MaxResist;
        // Only a character whose resist maximum is above 0, which here means a monster, can
        // resist.
        CanResist = MaxResist > 0;
    }

    /// <summary>
    /// TryGetValue leaves value at its default of 0 when the key is absent.
    /// </summary>
    static int _Get(System.Collections.Generic.Dictionary<ItemAttribute, int> attr, ItemAttribute type)
    {
        int value;
        attr.TryGetValue(type, out value);
        return value;
    }

    /// <summary>
    /// A summoned clone takes the summoner's numbers scaled by percent.
    /// </summary>
    public void InitCloneAttr(CharacterAttribute summoner, int percent)
    {
        // The numbers a fight reads (HP, MP, attack, defence, their base attributes); the clone
        // comes in whole, and keeps its own looks and range.
        float rate = percent * 0.01f;
        // Clone runs before the four scaled stats are written into m_oriIntAttr, so those writes
        // override whatever Clone put there.
        m_oriIntAttr.Clone(summoner.m_oriIntAttr);
        // Example: percent 50 and MaxHP 1000 give 500. MaxHP never drops below 1, so even a tiny
        // percent leaves a living clone.
        MaxHP = Mathf.Max(1, (int)(summoner.MaxHP * rate));
        MaxMP = (int)(summoner.MaxMP * rate);
        AD = (int)(summoner.AD * rate);
        AP = (int)(summoner.AP * rate);
        // AR and MR are floats and are not written back into m_oriIntAttr.
        AR = summoner.AR * rate;
        MR = summoner.MR * rate;
        m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.MaxHP, MaxHP);
        m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.MaxMP, MaxMP);
        m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.AD, AD);
        m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.AP, AP);
        m_eNormalAttackType = summoner.m_eNormalAttackType;
        // Attack speed is copied unscaled.
        AttackSpeed = summoner.AttackSpeed;
        HP = MaxHP;
        // MaxMP is set above, so this MP is not capped short.
        MP = MaxMP;
    }

    /// <summary>
    /// Only the three attribute sets are taken from source; plain fields such as MaxHP and HP keep
    /// their values.
    /// </summary>
    public void CloneEquipAttr(CharacterAttribute source)
    {
        m_oriIntAttr.Clone(source.m_oriIntAttr);
        m_bonusIntAttr.Clone(source.m_bonusIntAttr);
        m_bonusFloatAttr.Clone(source.m_bonusFloatAttr);
    }

    public void SetHP(int hp)
    {
        // Example: -20 becomes 0, and MaxHP + 5 becomes MaxHP.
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
        // The cast truncates: MaxHP 999 at 0.5 gives 499.
        SetHP((int)(MaxHP * percentage));
    }

    public void SetMPPercentage(float percentage)
    {
        // Unlike the MP setter, this clamps at both ends, so a negative percentage gives 0.
        MP = Mathf.Clamp((int)(MaxMP * percentage), 0, MaxMP);
    }

    /// <summary>
    /// HP as a whole percent of MaxHP.
    /// </summary>
    public int HPPersent
    {
        // Integer division rounds down: HP 999 of 1000 reads as 99.
        get { return MaxHP > 0 ? HP * 100 / MaxHP : 0; }
    }

    /// <summary>
    /// MP as a whole percent of MaxMP.
    /// </summary>
    public int SPPersent
    {
        get { return MaxMP > 0 ? MP * 100 / MaxMP : 0; }
    }

    /// <summary>
    /// The hurt effect (HurtSFX) plays on the character that was hit.
    /// </summary>
    public void PlayHurtDisplay(IController owner)
    {
        // Only a CharController has the CharAnimation used here. Any other controller, or an empty
        // HurtSFX, plays nothing.
        CharController character = owner as CharController;
        if (string.IsNullOrEmpty(HurtSFX) || character == null)
            return;
        character.CharAnimation.CreateCharacterPoolSFX(HurtSFX, Game.ETransformType.None, AnimationHandler.ESFXType.Other);
    }
}
