/// <summary>
/// One formation PVP lineup: the main hero, two support heroes and the formation type.
/// </summary>
public class FormationPVPHero
{
    public int MainHeroID;
    public int SupHeroID1;
    public int SupHeroID2;
    public FormationType TeamType;
}
