using System.Collections.Generic;

/// <summary>
/// The player's expedition: its levels, enemy force per level, difficulty, the heroes' state
/// between levels and the hired mercenary.
/// </summary>
public class ExpeditionManager
{
    public List<int> exLevel = new List<int>();
    public List<int> exForce = new List<int>();
    public int exDifficulty;
    public int powerBase;
    public int powerAdd;
    public int oldRecord;
    public Dictionary<int, ExpeditionHero> exHeroDict = new Dictionary<int, ExpeditionHero>();
    public ExpeditionMercenary exmercenary = new ExpeditionMercenary();

    /// <summary>
    /// Adds the hero at full HP and MP and no UC, unless it is already listed.
    /// </summary>
    public void updataexHeroList(int heroID)
    {
        if (!exHeroDict.ContainsKey(heroID))
        {
            exHeroDict.Add(heroID, new ExpeditionHero(heroID, 100, 100, 0));
        }
    }

    /// <summary>
    /// Stores the members' state after a level. Each member holds "ID", "HP", "MP" and "UC".
    /// </summary>
    public void updataexHeroList(List<Dictionary<string, int>> members)
    {
        if (members == null)
        {
            return;
        }
        foreach (Dictionary<string, int> member in members)
        {
            int id = member["ID"];
            exHeroDict[id] = new ExpeditionHero(id, member["HP"], member["MP"], member["UC"]);
        }
    }
}
