/// <summary>
/// One row of the Effect table: what an effect does, when and on whom.
/// </summary>
public class EffectTable
{
    public int EffectID;
    public int SkillType;
    public int EffectType;
    public int Attr1;
    public int Attr2;
    public string StringAttr1;
    public string StringAttr2;
    public float LifeTime;
    public float DelayStartTime;
    public int TargetType;
    public int StackLimit;
    public int ValueID;
    public int[] SFX_ID;
    public int[] SFX_ID2;
    public int[] Condition;
    public int[] ConValue;
    public int[] Condition2;
    public int[] ConValue2;

    /// <summary>
    /// How many SFX, condition and condition value columns a row has (SFX_ID1..3, SFX2_ID1..3,
    /// Condition1..3, ConValue1..3, Condition2_1..3, ConValue2_1..3).
    /// </summary>
    const int Slots = 3;

    public EffectTable(int effectID)
    {
        GUtTableKey1<int> table = CommonData.Instance.mEffectTable;
        EffectID = effectID;
        SkillType = table.GetValue<int>(effectID, "SkillType", 0);
        EffectType = table.GetValue<int>(effectID, "EffectType", 0);
        Attr1 = table.GetValue<int>(effectID, "Attr1", 0);
        Attr2 = table.GetValue<int>(effectID, "Attr2", 0);
        StringAttr1 = table.GetValue<string>(effectID, "StringAttr1", string.Empty);
        StringAttr2 = table.GetValue<string>(effectID, "StringAttr2", string.Empty);
        LifeTime = table.GetValue<float>(effectID, "LifeTime", 0f);
        DelayStartTime = table.GetValue<float>(effectID, "DelayStartTime", 0f);
        TargetType = table.GetValue<int>(effectID, "TargetType", 0);
        StackLimit = table.GetValue<int>(effectID, "StackLimit", 1);
        ValueID = table.GetValue<int>(effectID, "ValueID", 0);
        // An empty SFX column is no effect (-1), which CommonData.GetSkillSFXTable skips.
        SFX_ID = _Read(table, effectID, "SFX_ID", -1);
        SFX_ID2 = _Read(table, effectID, "SFX2_ID", -1);
        Condition = _Read(table, effectID, "Condition");
        ConValue = _Read(table, effectID, "ConValue");
        Condition2 = _Read(table, effectID, "Condition2_");
        ConValue2 = _Read(table, effectID, "ConValue2_");
    }

    static int[] _Read(GUtTableKey1<int> table, int effectID, string label, int df = 0)
    {
        int[] values = new int[Slots];
        for (int i = 0; i < Slots; i++)
        {
            values[i] = table.GetValue<int>(effectID, label + (i + 1), df);
        }
        return values;
    }
}
