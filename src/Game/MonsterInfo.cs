namespace Game
{
    /// <summary>
    /// A monster's base data, read from the monster, difficulty, race, art and skill group tables.
    /// </summary>
    public class MonsterInfo
    {
        public string m_ModelName;
        public int m_PoseID;
        public int m_MaxResist;
        public HeroData.EMainAttr m_eMainAttr;
        public int m_Str;
        public int m_Agi;
        public int m_Int;
        public int m_Vit;
        public float m_StrUp;
        public float m_AgiUp;
        public float m_IntUp;
        public float m_VitUp;

        public MonsterInfo(int monsterID, GUtTableKey1<int> monsterTable, GUtTableKey1<int> difficultyTable, GUtTableKey1<int> raceTable, GUtTableKey1<int> artTable, int skillGroupID, GUtTableKey1<int> skillGroupTable)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Maps a monster ID to its row key in the monster table.
        /// </summary>
        public static int GetNewMonsterTableKey(int monsterID)
        {
            throw new System.NotImplementedException();
        }
    }
}
