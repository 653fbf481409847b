/*
 * Builds hero data records from lookup tables held on CommonData.Instance: base attributes per
 * hero id and rank, stat growth per id and star, six equipment item ids per id and rank, and lists
 * of part item ids per id. Each constructor does all of its reading at once, one table lookup per
 * value, and the classes do not call one another. The final argument of every GetValue call is 0,
 * or 0f for the attack range.
 */
using System.Collections.Generic;



// 히어로의 속성
public class HeroAttribute
{
	/// <summary>
	/// Together with m_iRank, this is the id that selects the table row that every other field in
	/// the table-reading constructor comes from.
	/// </summary>
	public int m_iID;
	public int m_iRank;

    /// <summary>
    /// The four primary stats are read from the HeroDataDef columns, so m_iAgi is filled from the
    /// DEX column.
    /// </summary>
    public int m_iStr = 0; //Str
    public int m_iAgi = 0; //Dex
    public int m_iInt = 0; //Int
    public int m_iVit = 0; //Vit

	public int m_iAD = 0;
    public int m_iADBreak = 0;           //물리 방어 관통력
    public int m_iADCriticalDamage = 0;  //물리 치명타 데미지
    public int m_iADLifeSteal = 0;       //물리 생명력 흡수력

	public int m_iAP = 0;
    public int m_iAPBreak = 0;           //마법 방어 관통력
    public int m_iAPCriticalDamage = 0;  //마법 치명타 데미지
    public int m_iAPLifeSteal = 0;	     //마법 생명력 흡수력

    public int m_iCritical = 0;       	 //치명타 확률
    public int m_iCR = 0;              	 //치명타 저항
    public int m_iAttackSpeed = 0;       //공격속도
    public int m_iADDef = 0;           	 //물리 방어력
    public int m_iAPDef = 0;           	 //마법 방어력
    public int m_iToughness = 0;      	 //강인함

    public int m_iHP = 0;                //체력
    public int m_iMP = 0;                //마력
    public int m_iHPRecovery = 0;        //체력 재생력
    public int m_iMPRecovery = 0;        //마력 재생력
    public int m_iCDReduce = 0;          //쿨감
    public int m_iHPKillRecovery = 0;    //처치시 체력회복
    public int m_iMPKillRecovery = 0;    //처치시 마력회복
    public int m_iHealUp = 0;            //회복량 증가
    public int m_iCostDown = 0;          //소모 마력 감소
    public int m_MoveSpeed = 0;			//이동속도

    /// <summary>
    /// This is the only float attribute. The table-reading constructor overwrites the 1f
    /// initializer, so 1f stays only on objects built with the parameterless constructor.
    /// </summary>
    public float m_fAttackRange = 1f;	//공격 사거리

    /// <summary>
    /// Every field is filled by its own lookup keyed by id, rank and a column name. The constructor
    /// does no range checks on id or rank, and the order of the assignments does not matter.
    /// </summary>
    public HeroAttribute(int id,int rank)
    {
    	m_iID = id;
		m_iRank = rank;

        m_iStr      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroDataDefSTR",0);
        m_iAgi      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroDataDefDEX",0);
        m_iInt      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroDataDefINT",0);
        m_iVit      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroDataDefVIT",0);
        
        m_iAD               = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAD",0);
        m_iADBreak          = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrArP",0);
        m_iADCriticalDamage = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrADCriD",0);
        m_iADLifeSteal      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrADLifeSteal",0);
        
        m_iAP                = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAP",0);
        m_iAPBreak           = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrMP",0);
        m_iAPCriticalDamage  = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAPCriD",0);
        m_iAPLifeSteal       = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAPLifeSteal",0);

        m_iCritical         = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrCri",0);
        m_iCR               = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrCR",0);
        m_iAttackSpeed      = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAS",0);
        m_iADDef            = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrAR",0);
        m_iAPDef            = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrMR",0);
        m_iToughness        = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrRR",0);
        
        m_iHP               = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrHP",0);
        m_iMP               = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrMana",0);
        m_iHPRecovery       = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrHPR",0);
        m_iMPRecovery       = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrManaR",0);
        m_iCDReduce         = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrCDR",0);
        m_iHPKillRecovery   = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrKillHPR",0);
        m_iMPKillRecovery   = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrKillManaR",0);
        m_iHealUp           = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrBH",0);
        m_iCostDown         = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"HeroAttrCostDown",0);
        m_MoveSpeed         = CommonData.Instance.mHeroAttributeTable.GetValue<int>(id,rank,"Mspeed",0);

        // This is read with GetValue<float>, unlike the int lookups above.
        m_fAttackRange      = CommonData.Instance.mHeroAttributeTable.GetValue<float>(id,rank,"HeroAttackRange",0f);

    }

    /// <summary>
    /// Leaves the id, the rank and every stat at 0 and the range at 1f, so the caller sets any
    /// values it needs.
    /// </summary>
    public HeroAttribute()
    {
    }
}

public class HeroStarGrow
{
    /// <summary>
    /// These growth values are floats read per star. Nothing in this class combines them with the
    /// HeroAttribute stats.
    /// </summary>
    public float m_fStrUp;
    public float m_fAgiUp;
    public float m_fIntUp;
    public float m_fVitUp;

    /// <summary>
    /// Keyed by star instead of rank, and read from mHeroStarGrowTable instead of the attribute
    /// table.
    /// </summary>
    public HeroStarGrow(int id,int star)
    {
        m_fStrUp = CommonData.Instance.mHeroStarGrowTable.GetValue<float>(id,star,"HeroDataGrowSTR",0);
        m_fAgiUp = CommonData.Instance.mHeroStarGrowTable.GetValue<float>(id,star,"HeroDataGrowDEX",0);
        m_fIntUp = CommonData.Instance.mHeroStarGrowTable.GetValue<float>(id,star,"HeroDataGrowINT",0);
        m_fVitUp = CommonData.Instance.mHeroStarGrowTable.GetValue<float>(id,star,"HeroDataGrowVIT",0);
    }
}

public class HeroEquipment
{
	/// <summary>
	/// Sets both the array length and the loop bound in the constructor, so changing it changes
	/// which HeroEQItemID columns are read.
	/// </summary>
	public const int EQUIPMENT_COUNT = 6;

	public int m_iID;
	public int m_iRank;

	/// <summary>
	/// Slot i holds the column numbered i+1; for example, index 0 holds HeroEQItemID_1 and index 5
	/// holds HeroEQItemID_6.
	/// </summary>
	public int[] m_iItemID = new int[EQUIPMENT_COUNT];

	public HeroEquipment(int id,int rank)
	{
		m_iID = id;
		m_iRank = rank;

		for(int i = 0;i < EQUIPMENT_COUNT;++i)
		{
			// The loop index starts at 0 but the column names start at 1, hence the i+1.
			string itemKey = "HeroEQItemID_"+(i+1);
			m_iItemID[i] = CommonData.Instance.mHeroEquipmentTable.GetValue<int>(id,rank,itemKey,0);
		}
	}
}

public class HeroParts
{
	public int m_iID;
	/// <summary>
	/// Keys 0 to 5 are the part slots, fixed by the constructor calls. Each list keeps the nonzero
	/// item ids in column order.
	/// </summary>
	public Dictionary<int,List<int>> m_dictParts = new Dictionary<int, List<int>>();

	public HeroParts(int id)
	{
		m_iID = id;

		// Each key is added once. Calling SetParts again with a key already used would make
		// Dictionary.Add throw.
		SetParts(0,"Head");
		SetParts(1,"Body");
		SetParts(2,"Shoes");
		SetParts(3,"RightHand");
		SetParts(4,"LeftHand");
		SetParts(5,"Accessories");
	}

	/// <summary>
	/// Scans the columns label1, label2 and so on, stopping at the first name HasLabel rejects. If
	/// Head1 and Head2 exist but Head3 does not, exactly two columns are read, and any Head4 is
	/// never reached.
	/// </summary>
	private void SetParts(int part,string label)
	{
		m_dictParts.Add(part,new List<int>());
		for(int i = 1;CommonData.Instance.mHeroPartsTable.HasLabel(label+i);++i)
		{
			int itemId = CommonData.Instance.mHeroPartsTable.GetValue<int>(m_iID,label+i,0);
			// Zero values are skipped, so Head1=0 and Head2=7 give the list [7], and the list
			// positions do not match the column numbers.
			if(itemId != 0)
			{
				m_dictParts[part].Add(itemId);
			}
		}
	}
}
