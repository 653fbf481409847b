namespace Game
{
    /// <summary>
    /// A monster's base data, read from the monster, difficulty, race, art and skill group tables.
    /// A monster ID is issue * 1000000 + difficulty * 10000 + number (BattleInfo.CalcDifficulty);
    /// its row in the monster table leaves the difficulty out, its row in the difficulty table is
    /// the difficulty.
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

        /// <summary>
        /// The monster's level, which its per-level growth is multiplied by.
        /// </summary>
        public int m_Level;

        /// <summary>
        /// Its reach and pace, from its race.
        /// </summary>
        public float m_AtkRange;
        public float m_MoveSpeed;

        /// <summary>
        /// The skills of its skill group, in the group's order.
        /// </summary>
        public int[] m_SkillIDs;

        public MonsterInfo(int monsterID, GUtTableKey1<int> monsterTable, GUtTableKey1<int> difficultyTable, GUtTableKey1<int> raceTable, GUtTableKey1<int> artTable, int skillGroupID, GUtTableKey1<int> skillGroupTable)
        {
            int key = GetNewMonsterTableKey(monsterID);
            int difficulty = monsterID / 10000 % 100;
            int raceID = monsterTable.GetValue<int>(key, "RaceID", 0);
            int artID = monsterTable.GetValue<int>(key, "ArtID", 0);

            m_ModelName = artTable.GetValue<string>(artID, "ModelName", string.Empty);
            m_PoseID = artTable.GetValue<int>(artID, "PoseID", 0);

            m_eMainAttr = (HeroData.EMainAttr)raceTable.GetValue<int>(raceID, "MainAttr", 0);
            m_Str = raceTable.GetValue<int>(raceID, "STR", 0);
            m_Agi = raceTable.GetValue<int>(raceID, "AGI", 0);
            m_Int = raceTable.GetValue<int>(raceID, "INT", 0);
            m_Vit = raceTable.GetValue<int>(raceID, "VIT", 0);
            m_StrUp = raceTable.GetValue<float>(raceID, "STRUp", 0f);
            m_AgiUp = raceTable.GetValue<float>(raceID, "AGIUp", 0f);
            m_IntUp = raceTable.GetValue<float>(raceID, "INTUp", 0f);
            m_VitUp = raceTable.GetValue<float>(raceID, "VITUp", 0f);

            m_AtkRange = raceTable.GetValue<float>(raceID, "AtkRange", 1f);
            m_MoveSpeed = raceTable.GetValue<float>(raceID, "MoveSpeed", 1f);

            m_Level = difficultyTable.GetValue<int>(difficulty, "Level", 1);
            m_MaxResist = difficultyTable.GetValue<int>(difficulty, "MaxResist", 0);

            System.Collections.Generic.List<int> skills = new System.Collections.Generic.List<int>();
            for (int i = 1; i <= 4; i++)
            {
                int skillID = skillGroupTable.GetValue<int>(skillGroupID, "SkillID" + i, 0);
                if (skillID != 0)
                {
                    skills.Add(skillID);
                }
            }
            m_SkillIDs = skills.ToArray();
        }

        /// <summary>
        /// Maps a monster ID to its row key in the monster table: the ID without its difficulty.
        /// </summary>
        public static int GetNewMonsterTableKey(int monsterID)
        {
            return monsterID / 1000000 * 1000000 + monsterID % 10000;
        }
    }
}
