/*
 * Runs the scripted new-player guide. Guide types are built from a config table, sorted by
 * priority, and the first unfinished type whose conditions hold becomes current. It then walks a
 * chain of steps read on demand from a step table. Each step either opens a window, plays an AVG
 * dialog, or highlights one registered button while optionally locking the others. Buttons
 * register by a "type_param_value" target string. Finished type ids are kept in FinishedList,
 * merged from PlayerPrefs and the server, and written back when a type completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NewGuide : Singleton<NewGuide>
{
	/// <summary>
	/// NewGuideGift takes the next implicit value, 103.
	/// </summary>
	public enum EType
	{
		LoginGift = 102,
		NewGuideGift,
	}
	
	private bool IsActive = true;
	private bool IsPause = false;
	/// <summary>
	/// Set by LockAll(null) and cleared by UnlockAll(null); AddButton reads it so that buttons
	/// registered with no step running also come up locked.
	/// </summary>
	private bool m_bOtherLock = false;
	
	/// <summary>
	/// Ids of completed guide types, kept free of duplicates by the Contains checks on each add
	/// path; GetActiveType skips any type listed here.
	/// </summary>
	private List<int> FinishedList = new List<int>();
	private List<NewGuideType> m_listType = new List<NewGuideType>();
	
	private UIAVG m_uiAVG;
	
	private NewGuideType m_CurType = null;
	public int m_iCurTypeForTest = 0;

	/// <summary>
	/// Key into the step table for the step about to run; it can run ahead of m_CurStep, which
	/// DoStep sets only after the key is found.
	/// </summary>
	public string m_CurStepID = string.Empty;
	private Step m_CurStep = null;
	
	/// <summary>
	/// Maps a target string such as "Click__Start" (type "Click", empty param, value "Start") to
	/// every button registered under it, so a step can find its target by string equality with
	/// Step.Target().
	/// </summary>
	private Dictionary<string, List<NewGuideButton>> m_dictButtonList = new Dictionary<string, List<NewGuideButton>>();

	public bool IsOtherLock
	{
		get
		{
			return m_bOtherLock;
		}
	}
	
	/// <summary>
	/// Must run before any guide lookup, because m_listType is filled only here.
	/// </summary>
	public void Initialize()
	{
		GUtTableKey2<int, int> table = CommonData.Instance.mNewGuideTypeTable;
		foreach (int id in table.GetIDList())
		{
			foreach (int id2 in table.GetID2List(id))
			{
				// The row's second key, id2, is passed as the condition id, so each type's
				// condition group id comes from its table key.
				NewGuideType type = new NewGuideType(id, id2, 
			                                         table.GetValue<string>(id, id2, "Step"), 
			                                         table.GetValue<int>(id, id2, "Priority"),
			                                         table.GetValue<int>(id, id2, "Save") != 0,
			                                         table.GetValue<int>(id, id2, "Version"));
				m_listType.Add(type);
			}
		}
		// Orders by ascending priority, then ascending id; for example (priority 2, id 5), (1, 9)
		// and (1, 3) sort as ids 3, 9, 5. GetActiveType therefore picks the lowest priority number
		// first.
		m_listType.Sort((NewGuideType x, NewGuideType y)=>{
			if (x.m_iPriority == y.m_iPriority)
			{
				return (x.m_iID - y.m_iID);
			}
			
			return (x.m_iPriority - y.m_iPriority);
		});
		
		// The table is cleared once its rows are copied, leaving m_listType as the only source of
		// types here.
		CommonData.Instance.mNewGuideTypeTable.Clear();
	}
	
	public bool IsCurTargetButton(string type, string param, string va)
	{
		string target = type + "_" + param + "_" + va;
		if (m_CurStep != null)
		{
			return m_CurStep.Target() == target;
		}
		return false;
	}
	
	/// <summary>
	/// Collects the value of the current step and of every later step in its NextStep chain whose
	/// type and param both match, in chain order. This lets a caller know every value the running
	/// guide will still target.
	/// </summary>
	public List<string> GetTypeTargetValue(string type, string param = "")
	{
		List<string> list = new List<string>();
		if (m_CurStep != null)
		{
			if (m_CurStep.m_sType == type && m_CurStep.m_sParam == param)
			{
				list.Add(m_CurStep.m_sValue);
			}
			_GetNextStepTargetValue(m_CurStep.m_NextStep, type, param, ref list);
		}
		return list;
	}
	
	/// <summary>
	/// Recurses until a step has an empty NextStep; each hop builds a fresh Step from the table
	/// through GetStep.
	/// </summary>
	private void _GetNextStepTargetValue(string stepID, string type, string param, ref List<string> list)
	{
		if (!string.IsNullOrEmpty(stepID))
		{
			Step step = GetStep(stepID);
			if (step.m_sType == type && step.m_sParam == param)
			{
				list.Add(step.m_sValue);
			}
			_GetNextStepTargetValue(step.m_NextStep, type, param, ref list);
		}
	}
	
	/// <summary>
	/// Registers the button at most once under its target, then applies the current guide state at
	/// once. If the running step targets it, it is highlighted. Otherwise it is locked when the
	/// step locks all, or unlocked. With no step running it is locked only while m_bOtherLock is
	/// set.
	/// </summary>
	public void AddButton(string type, string param, string va, NewGuideButton button)
	{
		string target = type + "_" + param + "_" + va;
		if (!m_dictButtonList.ContainsKey(target))
		{
			m_dictButtonList.Add(target, new List<NewGuideButton>());
		}
		if (!m_dictButtonList[target].Contains(button))
		{
			m_dictButtonList[target].Add(button);
		}
		if (m_CurStep != null)
		{
			if (m_CurStep.Target() == target)
			{
				button.TargetButton(true);
			}
			else if (m_CurStep.m_bLockAll)
			{
				button.LockButton();
			}
			else
			{
				button.UnlockButton();
			}			
		}
		else if (m_bOtherLock)
		{
			button.LockButton();
		}
	}
	
	public void RemoveButton(string type, string param, string va, NewGuideButton button)
	{
		string target = type + "_" + param + "_" + va;
		if (m_dictButtonList.ContainsKey(target))
		{
			m_dictButtonList[target].Remove(button);
		}
	}
	
	/// <summary>
	/// Unlocks the current step's buttons, hides the dialog and drops the current type. Until
	/// useActive clears IsPause, GetActiveType returns null, so no guide can start.
	/// </summary>
	public void Pause()
	{
		IsPause = true;
		UnlockAll(m_CurStep);
		CheckAVG();
		ClearType();
	}

	public void useActive()
	{
		IsPause = false;
	}
	
	/// <summary>
	/// Acts only when no step is running, so it cannot disturb a step's own locking.
	/// </summary>
	public void LockAll()
	{
		if (m_CurStep == null)
		{
			LockAll(null);
		}
	}
	
	/// <summary>
	/// With a step, only buttons under other targets are touched, and only when the step locks all.
	/// With null, every registered button is locked and m_bOtherLock is set. In both cases the
	/// lobby joystick is disabled.
	/// </summary>
	private void LockAll(Step step)
	{
		foreach (KeyValuePair<string, List<NewGuideButton>> kvp in m_dictButtonList)
		{
			if (step != null)
			{
				if (kvp.Key != step.Target())
				{
					bool all = step.m_bLockAll;
					foreach (NewGuideButton n in kvp.Value) 
					{
						if (all)
						{
							n.LockButton();
						}
					}
				}
			}
			else
			{
				m_bOtherLock = true;
				foreach (NewGuideButton n in kvp.Value) 
				{
					n.LockButton();
				}
			}
		}
		if (LobbyMain.Instance != null)
		{
			LobbyMain.Instance.EnableJoystick(false);
		}
	}
	
	public void UnlockAll()
	{
		if (m_CurStep == null)
		{
			UnlockAll(null);
		}
	}
	
	/// <summary>
	/// The mirror of LockAll(Step). With a step that does not lock all, the button loop changes
	/// nothing and only the joystick is re-enabled.
	/// </summary>
	private void UnlockAll(Step step)
	{
		foreach (KeyValuePair<string, List<NewGuideButton>> kvp in m_dictButtonList)
		{
			if (step != null)
			{
				if (kvp.Key != step.Target())
				{
					bool all = step.m_bLockAll;
					foreach (NewGuideButton n in kvp.Value) 
					{
						if (all)
						{
							n.UnlockButton();
						}
					}
				}
			}
			else
			{
				m_bOtherLock = false;
				foreach (NewGuideButton n in kvp.Value) 
				{
					n.UnlockButton();
				}
			}
		}
		if (LobbyMain.Instance != null)
		{
			LobbyMain.Instance.EnableJoystick(true);
		}
	}
	
	/// <summary>
	/// onFinished runs only when a guide type actually starts, and it runs before the first step.
	/// </summary>
	public void CheckType(System.Action onFinished = null)
	{
		RefreshType(()=>{
			if (onFinished != null)
			{
				onFinished();
			}
			DoStep();
		});
	}
	
	/// <summary>
	/// Returns the first unfinished, condition-satisfied, version-enabled type in priority order.
	/// It returns null while paused, past the skip level, or while a type is already current. It
	/// changes no state, so IsNewGuide can also call it.
	/// </summary>
	private NewGuideType GetActiveType()
	{
		if (!IsActive)
			return null;
		if (IsPause)
			return null;
		if (IsSkipNewGuide())
			return null;
		
		if (m_CurType == null)
		{
			foreach (NewGuideType type in m_listType)
			{
				if (!FinishedList.Contains(type.m_iID) && type.IsCondition() && CommonData.Instance.IsVersionEnable(type.m_iVersion))
				{
					return type;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The callback fires only when a type is found; otherwise nothing happens and any current type
	/// stays as it was.
	/// </summary>
	private void RefreshType(System.Action onFinded)
	{
		NewGuideType type = GetActiveType();
		if (type != null)
		{
			m_CurType = type;
			m_CurStepID = m_CurType.m_Step;
			m_iCurTypeForTest = type.m_iID;
			
			if (onFinded != null)
			{
				onFinded();
			}
		}
	}
	
	public bool IsInFinishList(int id)
	{
		if (FinishedList.Contains(id))
		{
			return true;
		}
		return false;
	}
	
	public int GetCurTypeID()
	{
		if (m_CurType != null)
		{
			return m_CurType.m_iID;
		}
		return 0;
	}
	
	/// <summary>
	/// An empty "MaxLevel" setting never skips. With "20", a level 20 player skips all guides.
	/// </summary>
	public bool IsSkipNewGuide()
	{
		string maxLevel = CommonData.Instance.GetSetting("MaxLevel");
		if (string.IsNullOrEmpty(maxLevel))
			return false;
		
		return Singleton<MainPlayer>.Instance.Level >= int.Parse(maxLevel);
	}
	
	public bool IsCurNewGuideType(int id)
	{
		if (m_CurType != null)
		{
			return m_CurType.m_iID == id;
		}
		return false;
	}
	
	public bool IsCurTargetType(string type)
	{
        if (m_CurType != null && m_CurStep != null)
        {
            return m_CurStep.m_sType == type;
        }
        return false;
	}
	
	/// <summary>
	/// True if a guide is running or one would start now; unlike CheckType it does not start it.
	/// </summary>
	public bool IsNewGuide()
	{
		if (m_CurType != null)
		{
			return true;
		}
		NewGuideType type = GetActiveType();			
		if (type != null)
		{
			return true;
		}
		return false;
	}
	
	public bool IsNewGuideLockAll()
	{
		if (m_CurType != null && m_CurStep != null)
		{
			return m_CurStep.m_bLockAll;
		}
		return false;
	}
	
	/// <summary>
	/// One row of the condition table: a named check over player state, a string param and an
	/// integer value.
	/// </summary>
	class NewGuideCondition
	{
		public string m_sType = string.Empty;
		public string m_sParam = string.Empty;		
		public int m_iValue = 0;
		
		public NewGuideCondition(string type, string param, int va)
		{
			m_sType = type;
			m_sParam = param;
			m_iValue = va;
		}
		
		/// <summary>
		/// Each branch returns false on failure and otherwise falls through to true, so an
		/// unrecognized type passes. "Item" passes when the amount is at least the value, while
		/// "NoItem" passes when it is at most the value.
		/// </summary>
		public bool IsCondition()
		{
			if (m_sType == "NewGuide")
			{
				if (!Singleton<NewGuide>.Instance.IsInFinishList(m_iValue))
				{
					return false;
				}
			}
			else if (m_sType == "Hero")
			{
				if (Singleton<MainPlayer>.Instance.GetHeroByID(m_iValue) == null)
				{
					return false;
				}
			}
			else if (m_sType == "NoHero")
			{
				if (Singleton<MainPlayer>.Instance.GetHeroByID(m_iValue) != null)
				{
					return false;
				}
			}
			else if (m_sType == "NoWing")
			{
				if(Singleton<MainPlayer>.Instance.HasHeroWing(m_iValue))
				{
					return false;
				}
			}
			else if (m_sType == "Item")
			{
				if (Singleton<MainPlayer>.Instance.GetItemAmountByID(m_sParam) < m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "NoItem")
			{
				if (Singleton<MainPlayer>.Instance.GetItemAmountByID(m_sParam) > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "Stage")
			{
				// A stage counts as cleared right away when the battle just finished has clear
				// info and its level id matches. Otherwise a saved record with a nonzero "Clear"
				// is needed.
				if (Singleton<BattleInfo>.Instance.ClearInfo.Count > 0 &&
					m_iValue == Singleton<BattleInfo>.Instance.levelID)
				{
					return true;
				}	
				
				Dictionary<string, int> stageRecord = Singleton<MainPlayer>.Instance.GetStageRecord(m_iValue);
				if (stageRecord == null)
				{
					return false;
				}
				if (stageRecord["Clear"] == 0)
				{
					return false;
				}
			}
			else if (m_sType == "NoStage")
			{
				Dictionary<string, int> stageRecord = Singleton<MainPlayer>.Instance.GetStageRecord(m_iValue);
				if (stageRecord != null && stageRecord["Clear"] != 0)
				{
					return false;
				}
			}
			else if (m_sType == "Quest")
			{
				if(! Singleton<MainPlayer>.Instance.questrecord.IsQuestClear(m_iValue))
				{
					return false;
				}
			}
			else if (m_sType == "NoQuest")
			{
				if (Singleton<MainPlayer>.Instance.questrecord.IsQuestClear(m_iValue))
				{
					return false;
				}
			}
			else if (m_sType == "Level")
			{
				if (Singleton<MainPlayer>.Instance.Level < m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "HeroPart")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_listParts.Count)
				{
					return false;
				}
				// A part id that is empty or "0" is treated as an empty slot.
				string type = hero.m_listParts[m_iValue].ID;
				if (type == string.Empty || type == "0")
				{
					return false;
				}
			}
			else if (m_sType == "NoHeroPart")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_listParts.Count)
				{
					return false;
				}
				string type = hero.m_listParts[m_iValue].ID;
				if (type != string.Empty && type != "0")
				{
					return false;
				}
			}
			else if (m_sType == "Stamina")
			{
				if (Singleton<MainPlayer>.Instance.Stamina < m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "Coin")
			{
				if (Singleton<MainPlayer>.Instance.Coin < m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "Gem")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_listEquipment.Count)
				{
					return false;
				}
				if (!hero.m_listEquipment[m_iValue].m_bEquip)
				{
					return false;
				}
			}
			else if (m_sType == "NoGem")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_listEquipment.Count)
				{
					return false;
				}
				if (hero.m_listEquipment[m_iValue].m_bEquip)
				{
					return false;
				}
			}
			else if (m_sType == "GemOrItem")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_listEquipment.Count)
				{
					return false;
				}
				// Passes when the indexed equipment slot is filled, or when the player holds at
				// least one of the item that slot uses.
				bool equip = hero.m_listEquipment[m_iValue].m_bEquip;
				if (m_iValue >= hero.m_HeroEquipment.m_iItemID.Length)
				{
					return false;
				}
				bool hasItem = Singleton<MainPlayer>.Instance.GetItemAmountByID(hero.m_HeroEquipment.m_iItemID[m_iValue]) > 0;
				if (!equip && !hasItem)
				{
					return false;
				}
			}
			else if (m_sType == "AnyGemNoEquip")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				bool hasItem = false;
				for(int i = 0;i<hero.m_listEquipment.Count;i++)
				{
					if(!hero.m_listEquipment[i].m_bEquip &&  Singleton<MainPlayer>.Instance.GetItemAmountByID(hero.m_HeroEquipment.m_iItemID[i]) > 0)
						hasItem = true;
				}
				
				if(!hasItem)
				{
					return false;
				}
			}
			else if (m_sType == "EquipmentLevel0")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (hero.m_listEquipment[m_iValue].m_iLevel > 0)
				{
					return false;
				}
			}
			else if (m_sType == "NoTeamMember")
			{
                // With no group under this key, the hero cannot be a member, so the check passes.
                // Otherwise it fails if any group entry's id equals the hero id parsed from the
                // param.
                if (!Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(m_iValue))
				{
					return true;
				}
                foreach (GroupInfo group in Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[m_iValue].m_Group.Values)
				{
					if (group.m_iID == int.Parse(m_sParam))
					{
						return false;
					}
				}
			}
			else if (m_sType == "NoTeamFull")
			{
				if (Singleton<MainPlayer>.Instance.GetTeamCount(m_iValue) == HeroGroup.GROUP_SIZE)
				{
					return false;
				}
			}
            else if (m_sType == "NoTeamFullOrNoAllInTeam")
            {
                if (Singleton<MainPlayer>.Instance.GetTeamCount(m_iValue) == HeroGroup.GROUP_SIZE)
                {
                    return false;
                }
                // Also fails when the team already holds every hero the player owns, so there is
                // no one left to add.
                if (Singleton<MainPlayer>.Instance.GetTeamCount(m_iValue) == Singleton<MainPlayer>.Instance.Heros.GetHeroAmount())
                {
                    return false;
                }
            }
			else if (m_sType == "HeroLevel")
			{
				Hero hero = GetHero();
				// Unlike most hero checks, a missing hero passes here; an existing hero must match
				// the level exactly.
				if (hero != null && hero.m_iLevel != m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "HeroRank")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				// Rank and star checks pass while the hero is at or below the value.
				if (hero.m_iRank > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "HeroStar")
			{
				Hero hero = GetHero();
				if (hero == null)
				{
					return false;
				}
				if (hero.m_iStar > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "SkillLevel1")
			{
				Hero hero = GetHero();
				if(hero == null)
				{
					return false;
				}
				if (m_iValue >= hero.m_iSkillLevel.Length)
				{
					return false;
				}
				if (hero.m_iSkillLevel[m_iValue] != 1)
				{
					return false;
				}
			}
			else if (m_sType == "LoginGift")
			{
				if(Singleton<MainPlayer>.Instance.FirstLogin == 1)
					return false;
			}
			else if (m_sType == "NewGuideGift")
			{
				if(Singleton<MainPlayer>.Instance.guidegiftstate != 0)
					return false;
			}
			else if (m_sType == "TeamPowerLevel")
			{
				if(Singleton<MainPlayer>.Instance.teamPowerLevel > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "AnySkinOrLevel")
			{
				// Passes once the player reaches the level, or earlier if any hero skin is open.
				if(Singleton<MainPlayer>.Instance.Level < m_iValue && !Singleton<MainPlayer>.Instance.IsAnyHeroSkinOpen())
				{
					return false;
				}
			}
			else if (m_sType == "AnyHeroSkinOrLevel")
			{
				// Below the level, it fails only when the param's hero exists and its skin is not
				// open; a missing hero passes.
				if(Singleton<MainPlayer>.Instance.Level < m_iValue)
				{
					Hero hero = GetHero();
					if(hero != null && ! Singleton<MainPlayer>.Instance.IsHeroSkinOpen(hero))
						return false;
				}
			}
			else if (m_sType == "AnyHeroWingOrLevel")
			{
				if(Singleton<MainPlayer>.Instance.Level < m_iValue)
				{
					Hero hero = GetHero();
					if(hero != null && ! Singleton<MainPlayer>.Instance.IsHeroWingOpen(hero))
						return false;
				}
			}
			else if (m_sType == "NoRelicUsed")
			{
				if (Singleton<MainPlayer>.Instance.relicRecord.record.Count > 0)
				{
					return false;
				}
			}
			else if (m_sType == "NoRelicEquip")
			{
				if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(m_iValue) && Singleton<MainPlayer>.Instance.relicRecord.record[m_iValue].itemID != 0)
				{
					return false;
				}
			}
			else if (m_sType == "NoRelicLevel")
			{
				int type = int.Parse(m_sParam);
				if (!Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(type))
				{
					return false;
				}
				if (Singleton<MainPlayer>.Instance.relicRecord.record[type].level > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "NoRelicStar")
			{
				int type = int.Parse(m_sParam);
				if (!Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(type))
				{
					return false;
				}
				if (Singleton<MainPlayer>.Instance.relicRecord.record[type].star > m_iValue)
				{
					return false;
				}
			}
			else if (m_sType == "FormationTeam")
			{
				// A value of 0 requires no formation heroes; any other value requires at least
				// one.
				Dictionary<int, FormationPVPHero> data = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroList();
				if (m_iValue == 0)
				{
					if (data != null && data.Count>0)
					{
						return false;
					}
				}
				else
				{
					if(data == null)
					{
						return false;
					}
					else
					{
						if(data.Count==0)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// The param is parsed as a hero id. An empty param yields null, which fails most hero
		/// checks.
		/// </summary>
		private Hero GetHero()
		{
			if (m_sParam != string.Empty)
			{
				return Singleton<MainPlayer>.Instance.GetHeroByID(int.Parse(m_sParam));
			}
			return null;
		}
	}
	
	/// <summary>
	/// Builds a new Step from the table on every call; steps are never cached.
	/// </summary>
	private Step GetStep(string key)
	{
		GUtTableKey1<string> guideStep = CommonData.Instance.mNewGuideStepTable; 
		return new Step(guideStep.GetValue<string>(key, "ArrowRotation"),
		                guideStep.GetValue<string>(key, "ArrowScale"),
		                guideStep.GetValue<int>(key, "Condition"),
		                guideStep.GetValue<string>(key, "NextStep"),
		                guideStep.GetValue<string>(key, "Type"),
		                guideStep.GetValue<string>(key, "Param"),
		                guideStep.GetValue<string>(key, "Value"),
		                guideStep.GetValue<int>(key, "LockAll") == 1,
		                guideStep.GetValue<string>(key, "Tip"));
	}
	
	class Step
	{
		public int m_iCondition = 0;
		/// <summary>
		/// Default only; the constructor always overwrites it with the table's value, which may be
		/// empty.
		/// </summary>
		public string m_sRotation = "down";
		public float m_fScale = 1.0f;
		public string m_NextStep = string.Empty;
		public string m_sType= string.Empty;
		public string m_sParam = string.Empty;
		public string m_sValue = string.Empty;
		public bool m_bLockAll = false;
		public string m_Tip = string.Empty;
		
		public Step(string rotation, string scale, int condition, string next_step, string type, string param, string va, bool all, string tip)
		{
			m_sRotation = rotation;
			// An empty scale keeps the default of 1.0.
			if (!string.IsNullOrEmpty(scale))
			{
				m_fScale = float.Parse(scale);
			}
			m_iCondition = condition;
			m_NextStep = next_step;
			m_sType = type;
			m_sParam = param;
			m_sValue = va;
			m_bLockAll = all;
			m_Tip = tip;
		}
		
		/// <summary>
		/// All rows of the condition group, indexed from 0 to the count minus 1, must pass. A group
		/// with no rows passes.
		/// </summary>
		public bool IsCondition()
		{
			int sum = CommonData.Instance.mNewGuideConditionTable.GetIDCount(m_iCondition);
			for (int i = 0; i < sum; i++)
			{
				NewGuideCondition condition = new NewGuideCondition(
					CommonData.Instance.mNewGuideConditionTable.GetValue<string>(m_iCondition, i, "Type"), 
					CommonData.Instance.mNewGuideConditionTable.GetValue<string>(m_iCondition, i, "Param"),
					CommonData.Instance.mNewGuideConditionTable.GetValue<int>(m_iCondition, i, "Value"));
				if (!condition.IsCondition())
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Must be built the same way as the strings in AddButton, RemoveButton and
		/// IsCurTargetButton for lookups to match.
		/// </summary>
		public string Target()
		{
			return m_sType + "_" + m_sParam + "_" + m_sValue;
		}
	}
	
	class NewGuideType
	{
		public int m_iID = 0;
		public int m_iCondition = 0;
		public string m_Step = string.Empty;
		public int m_iPriority = 0;
		/// <summary>
		/// When false, finishing the type neither records nor posts its id, so it can run again.
		/// </summary>
		public bool m_bSave = true;
		public int m_iVersion = 0;
		
		public NewGuideType(int id, int condition, string step, int priority, bool save, int version)
		{
			m_iID = id;
			m_iCondition = condition;
			m_Step = step;
			m_iPriority = priority;
			m_bSave = save;
			m_iVersion = version;
		}
		
		/// <summary>
		/// Same all-rows-must-pass rule as Step.IsCondition, applied to the type's condition group.
		/// </summary>
		public bool IsCondition()
		{
			int sum = CommonData.Instance.mNewGuideConditionTable.GetIDCount(m_iCondition);
			for (int i = 0; i < sum; i++)
			{
				NewGuideCondition condition = new NewGuideCondition(
					CommonData.Instance.mNewGuideConditionTable.GetValue<string>(m_iCondition, i, "Type"), 
					CommonData.Instance.mNewGuideConditionTable.GetValue<string>(m_iCondition, i, "Param"),
					CommonData.Instance.mNewGuideConditionTable.GetValue<int>(m_iCondition, i, "Value"));
				if (!condition.IsCondition())
				{
					return false;
				}
			}
			return true;
		}
	}
	
	/// <summary>
	/// Suffixed with the player's label so each account on a device keeps its own finished list.
	/// </summary>
	private string NewGuideListKey()
	{
		return "NewGuideType" + Singleton<Main>.Instance.PlayerUniqueLabel;
	}
	
	/// <summary>
	/// Merges ids stored as a JSON list into FinishedList, ignoring ones already present.
	/// </summary>
	public void LoadRecord()
	{
		if (PlayerPrefs.HasKey(NewGuideListKey()))
		{
			List<object> readlist = MiniJSON.Json.Deserialize(PlayerPrefs.GetString(NewGuideListKey())) as List<object>;
			
			foreach (object ob in readlist)
			{
				int id = Convert.ToInt32(ob);
				if (!FinishedList.Contains(id))
				{
					FinishedList.Add(id);
				}
			}
		}
	}
	
	/// <summary>
	/// onFinished runs inside the response handler, so it runs only after the server replies;
	/// "CheckPoint" ids are merged without duplicates.
	/// </summary>
	public void LoadCheckPoint(System.Action onFinished)
	{
		CUIWebService.RequestWithConnectUI("player/newguidecheckpoint", "{}", true, Localization.Get("LS2006"), true, result =>{
			Dictionary<string, object> dict = result.jsonValue.GetMap();
			if (dict.ContainsKey("CheckPoint"))
			{
				List<object> list = dict["CheckPoint"] as List<object>;
				foreach (object o in list)
				{
					int checkpoint = Convert.ToInt32(o);
					if (!FinishedList.Contains(checkpoint))
					{
						FinishedList.Add(checkpoint);
					}
				}
			}
			if (onFinished != null)
			{
				onFinished();
			}
		});
	}
	
	/// <summary>
	/// Hides the dialog and releases the current step's locks before moving on. An empty NextStep
	/// ends the whole type.
	/// </summary>
	public void NextStep()
	{
		string newstep = string.Empty;
		if (m_CurStep != null)
		{
			CheckAVG();
			newstep = m_CurStep.m_NextStep;
			UnlockAll(m_CurStep);
		}
		m_CurStepID = newstep;
		if (!string.IsNullOrEmpty(m_CurStepID))
		{
			DoStep();
		}
		else
		{
			FinishType();
		}
	}

	private void SkipType(int type_id)
	{
		FinishedList.Add(type_id);
		
		PlayerPrefs.SetString(NewGuideListKey(), MiniJSON.Json.Serialize(FinishedList));
		PlayerPrefs.Save();
	}
	
	private void ClearType()
	{
		m_CurType = null;
		m_iCurTypeForTest = 0;
		m_CurStepID = string.Empty;
		m_CurStep = null;
	}

    /// <summary>
    /// Each id is added and posted once; repeat calls for a listed id do nothing.
    /// </summary>
    public void SetNewGuidePoint(int id)
    {
        if (!FinishedList.Contains(id))
        {
            FinishedList.Add(id);
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("id", id.ToString());
            CUIWebService.RequestWithConnectUI("player/savenewguide", MiniJSON.Json.Serialize(postData), false, false);
        }
    }

	/// <summary>
	/// The id is recorded only for saving types. The next guide starts at once only when no UI
	/// window is open. The list is written to PlayerPrefs either way.
	/// </summary>
	private void FinishType()
	{
		if (m_CurType.m_bSave)
		{
			SetNewGuidePoint(m_CurType.m_iID);
		}
		
		ClearType();
		
		if (Singleton<CUIManager>.Instance.getWindowCount() == 0)
		{
			RefreshType(()=>{
				DoStep();
			});
		}
		
		
		
		PlayerPrefs.SetString(NewGuideListKey(), MiniJSON.Json.Serialize(FinishedList));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing step key returns without changing m_CurStep or finishing the type. A step whose
	/// conditions fail is skipped through NextStep, which may call back into DoStep down the chain.
	/// </summary>
	private void DoStep()
	{
		if (m_CurType != null)
		{
			GUtTableKey1<string> newGuide = CommonData.Instance.mNewGuideStepTable; 
			
			if (!newGuide.HasKey(m_CurStepID))
			{
				return;
			}

			m_CurStep = GetStep(m_CurStepID);
			
			if (! m_CurStep.IsCondition())
			{
				NextStep();
				return;
			}
			
			switch (m_CurStep.m_sType)
			{
			case ("OpenUI"):
				// The window opens only on a first login with the daily gift enabled. Otherwise
				// the rest of the type is ended rather than skipped step by step.
				if (m_CurStep.m_sValue == "LoginGift")
				{
					if(Singleton<MainPlayer>.Instance.FirstLogin == 0 && CommonData.Instance.IsVersionEnable(VersionControl.DailyGift))
					{
						Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILoginGift");
						NextStep();
					}
					else
					{
						FinishType();
					}
				}
				else if (m_CurStep.m_sValue == "NewGuideGift")
				{
					if(Singleton<MainPlayer>.Instance.guidegiftstate == 0)
					{
						// NextStep runs right after the request is sent, without waiting; the gift
						// window appears later, once the server answers "OK".
						CUIWebService.RequestWithConnectUI("player/givenewguidegift", "{}", true, true, result=>{
							Dictionary<string, object> dict = result.jsonValue.GetMap();
							if (dict.ContainsKey("State") && Convert.ToString(dict["State"]) == "OK")
							{
								Singleton<MainPlayer>.Instance.GuideGiftCount++;
								Singleton<MainPlayer>.Instance.guidegiftstate = 1;
								// The stored picture address is copied into newguidepic1 before
								// getnewguidepic reads it.
								Singleton<MainPlayer>.Instance.newguidepic1 = Singleton<MainPlayer>.Instance.newguidepic2;
								
								getnewguidepic(pic=>
								{
									GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UINewGuideGift");
									if(obj != null)
									{
										UINewGuideGift ui = obj.GetComponent<UINewGuideGift>();
										ui.SetingUI(Singleton<MainPlayer>.Instance.GuideGiftCount,pic);
									}
								});	
							}
						});
						NextStep();
					}
					else
					{
						FinishType();
					}
				}
				break;
				
			case ("AVG"):
				// The guide advances only from the dialog's completion callback.
				LockAll(m_CurStep);
				ShowAvg(int.Parse(m_CurStep.m_sValue), ()=>{
					NextStep();
				});
				break;
				
			default:
				// Target buttons already registered are highlighted here; ones registered later
				// are highlighted in AddButton. The step stays current until NextStep is called.
				bool isLockAll = m_CurStep.m_bLockAll;
				if (isLockAll)
				{
					LockAll(m_CurStep);
				}
				else
				{
					UnlockAll(m_CurStep);
				}
				if (m_dictButtonList.ContainsKey(m_CurStep.Target()))
				{
					foreach (NewGuideButton button in m_dictButtonList[m_CurStep.Target()])
					{
						button.TargetButton(true);
					}
				}
				break;	
			}
		}
	}
	
	
	/// <summary>
	/// Passes a time three days ahead to the texture loader. An empty address means the callback
	/// never runs, so no gift window opens.
	/// </summary>
	private void getnewguidepic(System.Action<Texture> a)
	{
		DateTime d = System.DateTime.Now;
		d = d.AddDays(3);
		string url = Singleton<MainPlayer>.Instance.newguidepic1;
		if(url != string.Empty)
		{
			CommonData.Instance.LoadWebTexture(url,d,(pic2)=>{
				a(pic2);
			});
		}
	}
	
	/// <summary>
	/// Returns null when no step is running or the step has no rotation. Otherwise it attaches the
	/// finger effect under the button, rotated by direction; an unknown direction gets no rotation.
	/// </summary>
	public GameObject AddArrow(UIButton button)
	{
		if (m_CurStep == null)
		{
			return null;
		}
		if (string.IsNullOrEmpty(m_CurStep.m_sRotation))
		{
			return null;
		}
		GameObject arrow = NGUITools.AddChild(button.gameObject, (GameObject)Resources.Load("UILocal/SFX/UI_finger02_sfx", typeof(GameObject)));
		switch (m_CurStep.m_sRotation.ToLower())
		{
		case "up":
			arrow.transform.Rotate(0.0f, 0.0f, 180.0f);
			break;
		case "left":
			arrow.transform.Rotate(0.0f, 0.0f, -90.0f);
			break;
		case "right":
			arrow.transform.Rotate(0.0f, 0.0f, 90.0f);
			break;
		case "down":
		default:
			arrow.transform.Rotate(0.0f, 0.0f, 0.0f);
			break;
		}
		arrow.transform.localScale = new Vector3(m_CurStep.m_fScale, m_CurStep.m_fScale, m_CurStep.m_fScale);
		
		// A tip id shows an AVG dialog with no callback, so closing it does not advance the guide.
		if(m_CurStep.m_Tip != string.Empty)
		{
			ShowAvg(int.Parse(m_CurStep.m_Tip), null);
		}
		return arrow;
	}
	
	public void CheckAVG()
	{
		if (m_uiAVG != null)
		{
			m_uiAVG.Hide();
		}
	}
	
	/// <summary>
	/// Reuses one cached AVG. Its completion first hides the dialog and then calls back. When the
	/// table marks the dialog as waiting for an event, no completion is passed, so the guide does
	/// not advance from it.
	/// </summary>
	private void ShowAvg(int tableID, System.Action callback)
	{
		if (m_uiAVG == null)
		{
			m_uiAVG = Singleton<UIAVGManager>.Instance.GetAVG();
		}
		System.Action cb = ()=>{
			CheckAVG();
			if (callback != null)
			{
				callback();
			}
		};
		if (CommonData.Instance.mAVGTable2.GetValue<int>(tableID, 0, "WaitForEvent") == 1)
		{
			cb = null;
		}
		m_uiAVG.Init(tableID, cb, Singleton<CUIManager>.Instance.mDepth, 0);
		
		if (tableID == 14002)
		{
			m_uiAVG.transform.localPosition = new Vector3(0, 0, -500.0f);
		}
	}
	
	/// <summary>
	/// Leaving the lobby scene drops the running guide. The AVG reference is always reset, so
	/// ShowAvg fetches a new one, and any pause is lifted.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (Application.loadedLevelName != "LobbyScene3D")
		{
			ClearType();
		}
		m_uiAVG = null;
		IsPause = false;
	}
}
