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

    public EffectTable(int effectID)
    {
        throw new System.NotImplementedException();
    }
}
