/*
 * Builds battle setup data from game tables. LevelFightData packs a level's two enemy entries into
 * a two-slot array. RoundInfo reads one round row, may swap in an entry drawn from a shared random
 * pool, then scales values by difficulty and builds its enemy list. EnemyInfo reads one
 * enemy-group row and remaps its monster ID by battle type. CardDropTable groups drop rows by
 * group ID. A RoundInfo must be constructed before Init is called, and EnemyInfo.Init must run
 * before m_MonsterInfo is read.
 */
using System.Collections.Generic;
using JaldeLio;
using JaldeLio.Table;
using UnityEngine;

namespace Game
{
	/// <summary>
	///  关卡战斗资料
	/// </summary>
	public class LevelFightData
	{
		public int EnemyID1 { get; private set; }

		public int EnemyRate1 { get; private set; }

		public int AI1 { get; private set; }

		public int EnemyID2 { get; private set; }

		public int EnemyRate2 { get; private set; }

		public int AI2 { get; private set; }

		public int LevelCharPower { get; private set; }
		/// <summary>
		/// Always two slots: index 0 is built from EnemyID1/EnemyRate1/AI1, and index 1 from the
		/// matching *2 properties.
		/// </summary>
		public CommonEnemy[] m_CommonEnemyList;

		public LevelFightData()
		{
			// No table row is read here, so both slots get ID, chance and AI of 0.
			CreateCommonEnemyList();
		}
		public LevelFightData(int id)
		{
			CommonData.Instance.mLevelTable.GetValue<int>(id, "LevelCharPower", 0);

			EnemyID1 = CommonData.Instance.mLevelTable.GetValue<int>(id, "EnemyID1", 0);

			EnemyRate1 = CommonData.Instance.mLevelTable.GetValue<int>(id, "EnemyRate1", 0);

			AI1 = CommonData.Instance.mLevelTable.GetValue<int>(id, "AI1", 0);

			EnemyID2 = CommonData.Instance.mLevelTable.GetValue<int>(id, "EnemyID2", 0);

			EnemyRate2 = CommonData.Instance.mLevelTable.GetValue<int>(id, "EnemyRate2", 0);

			AI2 = CommonData.Instance.mLevelTable.GetValue<int>(id, "AI2", 0);


            // This runs after all six enemy properties are assigned, so the slots copy the table
            // values. LevelCharPower is not part of the slots, so setting it afterwards has no
            // effect on them.
            CreateCommonEnemyList();



            {
                LevelCharPower = CommonData.Instance.mLevelTable.GetValue<int>(id, "LevelCharPower", 0);
            }


		}

		/// <summary>
		/// Copies the property values as they are at call time. The integer rate becomes the float
		/// m_Chance unchanged, so a rate of 30 gives 30.0.
		/// </summary>
		private void CreateCommonEnemyList()
		{
			m_CommonEnemyList = new CommonEnemy[2];
			m_CommonEnemyList[0] = new CommonEnemy();
			m_CommonEnemyList[0].m_ID = EnemyID1;
			m_CommonEnemyList[0].m_Chance = EnemyRate1;
			m_CommonEnemyList[0].m_AI = AI1;
			m_CommonEnemyList[1] = new CommonEnemy();
			m_CommonEnemyList[1].m_ID = EnemyID2;
			m_CommonEnemyList[1].m_Chance = EnemyRate2;
			m_CommonEnemyList[1].m_AI = AI2;
		}

		public class CommonEnemy
		{
			public int m_ID;
			public float m_Chance;
			public int m_AI;
		}
	}

	/// <summary>
	///  回合資料
	/// </summary>
	public class RoundInfo
	{
		/// <summary>
		/// These match the lengths of m_MissionParams (3) and m_DescriptionIDs (5).
		/// </summary>
		public const int MAX_MISSION_PARAMETER_NUM = 3;
		public const int MAX_DESCRIPTION_NUM = 5;

		public long m_ID;

		/// <summary>
		/// Decodes the level from a round ID packed by MakeID. For example, MakeID(12, 3) gives
		/// 12*100+3 = 1203, and 1203/100 gives 12. Round numbers must stay below MAX_ID for this to
		/// decode correctly.
		/// </summary>
		public int LevelID
		{
			get { return (int)(m_ID / MAX_ID); }
		}
		/// <summary>
		/// MakeID and LevelID both use this static value, so changing it changes how every round ID
		/// is encoded and decoded.
		/// </summary>
		public static int MAX_ID = 100;

		public static int MakeID(int levelID, int roundN)
		{
			return (levelID * MAX_ID) + roundN;
		}

		private int difficulty;

		private int randomGroupID;

		public long m_EnemyGroupID;
		public int m_LimitedTime;
		public int m_MaxEnemy;
        public List<EnemyInfo> enemyInfos;

		public int[] m_MissionParams = new int[3];

		public string[] m_DescriptionIDs = new string[5];

        public string[] m_EliteSkillGroupIDs = new string[2];

        public EliteSkillManager.EType[] m_eEliteSkillTypes = new EliteSkillManager.EType[2];


        public RoundInfo(long roundID)
        {
			GUtTableKey1<long> roundTable = CommonData.Instance.mRoundTable;
            m_ID = roundID;

			
			// A positive exDifficulty on BattleInfo overrides the round's own Difficulty column
			// for every round built while it is set.
			if (Singleton<BattleInfo>.Instance.exDifficulty > 0)
            {
                difficulty = Singleton<BattleInfo>.Instance.exDifficulty;
			}
			else
			{
				difficulty = roundTable.GetValue<int>(roundID, "Difficulty", 0);
			}

            // A positive value makes Init replace the group and quest values below with a random
            // pool entry.
            randomGroupID = roundTable.GetValue<int>(roundID, "RandomGroupID", 0);
			m_EnemyGroupID = roundTable.GetValue<long>(roundID, "Group", 0);

			// Slots are addressed by eRoundMission values, so the enum values must stay within the
			// three array slots.
			m_MissionParams[(int)eRoundMission.Type] = roundTable.GetValue<int>(roundID, "QuestType", 0);
			m_MissionParams[(int)eRoundMission.Param] = roundTable.GetValue<int>(roundID, "QuestParam", 0);
			m_MissionParams[(int)eRoundMission.Param2] = roundTable.GetValue<int>(roundID, "QuestParam2", 0);
			
			m_LimitedTime = roundTable.GetValue<int>(roundID, "LimitTime", 0);
			
			m_DescriptionIDs[(int)eRoundDescription.MissionTile] = roundTable.GetValue<string>(roundID, "QuestTipID", null);
			m_DescriptionIDs[(int)eRoundDescription.teamTitle] = roundTable.GetValue<string>(roundID, "QuestTargetTipID", null);
			m_DescriptionIDs[(int)eRoundDescription.fightTitle] = roundTable.GetValue<string>(roundID, "QuestProgressID", null);
			m_DescriptionIDs[(int)eRoundDescription.endTitle] = roundTable.GetValue<string>(roundID, "QuestendID", null);
			m_DescriptionIDs[(int)eRoundDescription.completeTitle] = roundTable.GetValue<string>(roundID, "QuestCompleteID", null);

            m_EliteSkillGroupIDs[(int)eEliteSkillOrder.First] = roundTable.GetValue<string>(roundID, "EliteSkillGroupID1", null);
            m_EliteSkillGroupIDs[(int)eEliteSkillOrder.Second] = roundTable.GetValue<string>(roundID, "EliteSkillGroupID2", null);

            m_eEliteSkillTypes[(int)eEliteSkillOrder.First] = (EliteSkillManager.EType)roundTable.GetValue<int>(roundID, "EliteSkillType1", 0);
            m_eEliteSkillTypes[(int)eEliteSkillOrder.Second] = (EliteSkillManager.EType)roundTable.GetValue<int>(roundID, "EliteSkillType2", 0);


            m_MaxEnemy = roundTable.GetValue<int>(roundID, "MaxEnemy", 0);
		}


		/// <summary>
		/// Looks the group up in the caller's dictionary first. On a miss it fetches the list from
		/// CommonData and stores it there, so later rounds that share the dictionary reuse the same
		/// list object. A missing or empty group logs an error and keeps the table values.
		/// </summary>
		private void SetRoundRandomData(Dictionary<int, List<RoundRandomData>> randomGroups)
        {
			List<RoundRandomData> randomList;

			if (!randomGroups.TryGetValue(randomGroupID, out randomList))
			{
				if (!CommonData.Instance.TryGetRoundRandomDatas(randomGroupID, out randomList))
				{
					DebugFight.LogError("RoundRandomData ID : " + randomGroupID + " is not exist .");
					return;
				}

				randomGroups.Add(randomGroupID,randomList);
			}

            if (randomList.Count == 0)
            {
                DebugFight.LogError("RoundRandomData ID : " + randomGroupID + " is not enough");
                return;
            }

            // Unity's integer Random.Range excludes the upper bound, so a list of 3 yields index
            // 0, 1 or 2.
            int index = Random.Range(0, randomList.Count);

            RoundRandomData temp = randomList[index];
			m_EnemyGroupID = temp.group;
			m_MissionParams[(int)eRoundMission.Param] = temp.questParam;
			m_MissionParams[(int)eRoundMission.Param2] = temp.questParam2;
			m_MaxEnemy = temp.maxEnemy;

			// Removing the chosen entry keeps later rounds that share this list from drawing the
			// same entry.
			randomList.RemoveAt(index);
		}

		/// <summary>
		/// Call once, after the constructor. The random swap runs first so that difficulty scaling
		/// applies to the swapped-in quest parameter and enemy group.
		/// </summary>
		public void Init(Dictionary<int, List<RoundRandomData>> randomGroups)
		{
			if (randomGroupID > 0)
			{
				SetRoundRandomData(randomGroups);
			}
			
			// A Param of -1 is left unscaled.
			if (m_MissionParams[(int)eRoundMission.Param] != -1)
			{
				m_MissionParams[(int)eRoundMission.Param] = Singleton<BattleInfo>.Instance.CalcDifficulty(m_MissionParams[(int)eRoundMission.Param], difficulty);
			}
			
			enemyInfos = new List<EnemyInfo>();
			
			// The list is filled from m_EnemyGroupID as it stands after any random swap.
			CommonData.Instance.AddEnemyInfos(m_EnemyGroupID, enemyInfos);
			
			for (int i = enemyInfos.Count - 1; i >= 0; --i)
			{
				enemyInfos[i].Init(difficulty);
			}
		}
	}

	/// <summary>
	///  怪物組出怪資訊
	/// </summary>
	public class EnemyInfo
	{
		public int m_Rotation;
		public Vector3 position;
		public long m_GroupID;
		public int m_MonsterID;
		public int m_Num;
		public int m_AI;
		public int m_SkillGroup;
		public int m_PlaceID;
		public int m_ForceAppearing;
		public int m_SceneObjType;
		public int m_Boss;
		public int m_RimColor;
		public int m_Score;
		public int m_ViewMode;
		public int m_Name_UIContentID;
		public CampType m_Camp;
		public int m_Force;

		public MonsterInfo m_MonsterInfo;


		public EnemyInfo(long groupID, int index)
		{
			// A zero group leaves every field at its default, including a zero monster ID.
			if (groupID == 0)
			{
				return;
			}

			GUtTableKey1List<long> enemyTable = CommonData.Instance.mEnemyTable;
			
			m_GroupID = groupID;
			m_MonsterID = enemyTable.GetValue<int>(groupID, index, "MonsterID", 0);
			m_Num = enemyTable.GetValue<int>(groupID, index, "Number", 0);
			m_AI = enemyTable.GetValue<int>(groupID, index, "AI", 0);
			m_SkillGroup = enemyTable.GetValue<int>(groupID, index, "SkillGroup", 0);
			m_PlaceID = enemyTable.GetValue<int>(groupID, index, "PlaceType", 0);
			m_Rotation = enemyTable.GetValue<int>(groupID, index, "Rotation", 0);
			
			// Only AutoSetting and Offset placements read a Position column. Every other place
			// type keeps position at Vector3.zero.
			switch (m_PlaceID)
			{
				case (int)PlaceType.AutoSetting:
				case (int)PlaceType.Offset:
					position = FContentTable.Decode(enemyTable.GetValue<string>(groupID, index, "Position", null));
					break;
			}
			
			m_ForceAppearing = enemyTable.GetValue<int>(groupID, index, "Appear", 0);
			m_SceneObjType = enemyTable.GetValue<int>(groupID, index, "SceneObject", 0);
			m_Boss = enemyTable.GetValue<int>(groupID, index, "Boss", 0);
			m_RimColor = enemyTable.GetValue<int>(groupID, index, "Material", 0);
			m_Score = enemyTable.GetValue<int>(groupID, index, "Score", 0);
			m_ViewMode = enemyTable.GetValue<int>(groupID, index, "ViewMode", 0);
			m_Name_UIContentID = enemyTable.GetValue<int>(groupID, index, "ContentID", 0);
			m_Force = enemyTable.GetValue<int>(groupID, index, "Force", 0);
			m_Camp = (CampType)enemyTable.GetValue<int>(groupID, index, "CampType", 0);
		}

		/// <summary>
		/// Replaces m_MonsterID with a battle-type-specific mapped ID. Expedition ignores the
		/// difficulty argument. The ARAM types pass PcCamp for PcCamp enemies and EnemyCamp for
		/// every other camp. All other battle types use the round difficulty. MonsterInfo is then
		/// looked up with the mapped ID.
		/// </summary>
		public void Init(int difficulty)
		{
            switch (Scene3D.Scene3DInstance.eBattleType)
            {
                case BattleType.Expedition:
                    m_MonsterID = Singleton<BattleInfo>.Instance.CalcExDifficulty(m_MonsterID);
                    break;
                case BattleType.ARAMStory:
                case BattleType.ARAM:
                    if (m_Camp == CampType.PcCamp)
                        m_MonsterID = Singleton<BattleInfo>.Instance.CalcARAMDifficulty(m_MonsterID, CampType.PcCamp);
                    else
                        m_MonsterID = Singleton<BattleInfo>.Instance.CalcARAMDifficulty(m_MonsterID, CampType.EnemyCamp);
                    break;
                default:
                    m_MonsterID = Singleton<BattleInfo>.Instance.CalcDifficulty(m_MonsterID, difficulty);
                    break;
            }
		    m_MonsterInfo = CommonData.Instance.GetMonsterInfo(m_MonsterID, m_SkillGroup);
		}
	}

    /// <summary>
    /// One drop row, read from columns in the order group, card ID, level, chance.
    /// </summary>
    public sealed class CardDropInfo : GUtTableEntry
    {
        public int m_GroupID;
        public int m_DropChance;
        public int m_CardInfoID;
        public int m_Level;
        public static int TOTAL_CHANCE = 1000;

        public override void Serialize(string[] row)
        {
            // Starting at -1 lets each pre-increment read columns 0, 1, 2 and 3 in turn.
            int index = -1;
            m_GroupID = Convert<int>(row[++index]);
            m_CardInfoID = Convert<int>(row[++index]);
            m_Level = Convert<int>(row[++index]);
            m_DropChance = Convert<int>(row[++index]);
        }
    }

    public sealed class CardDropTable : GUtTableLoader
    {
        private Dictionary<int, List<CardDropInfo>> m_Data = new Dictionary<int, List<CardDropInfo>>();

        public CardDropTable(string fn) : base(fn)
        {
            // Registers ParseRow as the handler the loader uses for each row.
            m_ParseEntry = ParseRow;
        }

        /// <summary>
        /// Groups rows by the integer in column 0, which falls back to 0 if it cannot be read. Rows
        /// for the same group are appended in file order. Always returns true.
        /// </summary>
        private bool ParseRow(string[]  row)
        {
            int groupID = ReadInt32(row[0], 0);

            if (m_Data.ContainsKey(groupID))
            {
                 CardDropInfo cd = new CardDropInfo();
                 cd.Serialize(row);
                 m_Data[groupID].Add(cd);
            }
            else
            {
                List<CardDropInfo> list = new List<CardDropInfo>();
                CardDropInfo cd = new CardDropInfo();
                cd.Serialize(row);
                list.Add(cd);
                m_Data.Add(groupID, list);
            }

            return true;
        }

        /// <summary>
        /// key groupID
        /// </summary>
        public Dictionary<int, List<CardDropInfo>> Data { get { return m_Data; } }
    }
}
