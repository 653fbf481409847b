/*
 * Sets up a lobby entry button in one of two modes, depending on which SettingUI overload is
 * called. In activity-quest mode, a click opens the activity quest window for the bound quest
 * group. In festival mode, a click opens difficulty selection, but only while the activity is
 * active. Both modes load the icon from the Texture/Icon/ resource folder, set the title, and give
 * the CUIHint a refresh callback that recomputes the red dot before registering it for the
 * matching hint type.
 */
using UnityEngine;

public class LobbynewButton : MonoBehaviour
{
    private string Iconresoursepath = "Texture/Icon/";

    public UIButton _main_Btn;
    public UITexture _main_Sprite;
    public UILabel _main_Text;
    public CUIHint Notify;

	//活动任务用
	public ActivityQuestMain AQM;

	//节日活动用
	public Activity Act;
	
	/// <summary>
	/// Clears existing click handlers before adding one, so calling this again on a reused button
	/// leaves a single handler. The lambda reads the AQM field rather than the parameter, so it
	/// acts on whichever group was assigned last.
	/// </summary>
	public void SettingUI(ActivityQuestMain aqm)
	{
		_main_Sprite.mainTexture = Resources.Load(Iconresoursepath + aqm.iconName) as Texture;
		_main_Sprite.MakePixelPerfect();
		_main_Text.text = aqm.title;
		// Table titles carry a literal backslash-n sequence; replacing it turns it into a real
		// line break in the label.
		_main_Text.text = _main_Text.text.Replace("\\n","\n");
		
		_main_Btn.onClick.Clear();

		AQM = aqm;
		_main_Btn.onClick.Add(new EventDelegate( () =>{
            GameObject go =  Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ActivityQuest/UIActivityQuest", true, false, false, false);
			if(go != null)
			{
		  		UIActivityQuest xx = go.GetComponent<UIActivityQuest>();
		  		xx.Init(AQM,0);
			}
		}));

        Notify.onRefresh = () => { setNotify(AQM); };
        Notify.Register(UpdateHintType.eActivityQuest);
	}


	/// <summary>
	/// Walks every quest in every tab of every sub-list. The first quest whose isFullTarget is true
	/// shows the hint, sets the group's Notify flag and returns early. If none qualifies, including
	/// when the lists are empty, the hint is hidden and the flag is cleared.
	/// </summary>
	public void setNotify(ActivityQuestMain aqm)
	{
		for(int i = 0, length = aqm.activityQuestSubList.Count; i < length; ++i)
		{
			for(int j = 0, length2 = aqm.activityQuestSubList[i].activityQuestTabList.Count; j < length2; ++j)
			{
				for(int k = 0, length3 = aqm.activityQuestSubList[i].activityQuestTabList[j].activityQuestList.Count; k < length3; ++k)
				{
					ActivityQuest tmpAq = aqm.activityQuestSubList[i].activityQuestTabList[j].activityQuestList[k];
					if(tmpAq.isFullTarget())
					{
						GameObjectExtensions.SetActiveSafe(Notify.gameObject, true);
                        Notify.SetActiveType(true);
						AQM.Notify = true;
						return ;
					}
				}
			}
		}
		AQM.Notify = false;
        GameObjectExtensions.SetActiveSafe(Notify.gameObject, false);
        Notify.SetActiveType(false);
	}
	
	
	/// <summary>
	/// Unlike the quest overload, existing click handlers are not cleared, so each call appends
	/// another handler. The handler checks Act, which is assigned only after the handler is added.
	/// When the activity is inactive it shows the localized UI1013 alert instead. Icon and title
	/// come from the level group table row keyed by m_iParam2.
	/// </summary>
	public void SettingUI(Activity act)
	{

		_main_Btn.onClick.Add(new EventDelegate( () =>{
			if(Act.IsActive())
			{
				GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UISelectDifficult", ShowWindowParam.BattleFestival);
				if(go != null)
				{
					UISelectDifficult uiselectdficult = go.GetComponent<UISelectDifficult>();
					if(uiselectdficult != null)
					{
						uiselectdficult.IsActiveQuest(act.m_tEndTime);
						uiselectdficult.Init(act.m_iParam2, act.m_iValue);
					}
				}
			}
			else
			{
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1013"));
			}
		}));

		Act = act;
		_main_Sprite.mainTexture = Resources.Load(Iconresoursepath + CommonData.Instance.mLevelGroupTable.GetValue<string>(act.m_iParam2,"Icon",null)) as Texture;
		_main_Sprite.MakePixelPerfect();
		_main_Text.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(act.m_iParam2,"TitleID",null));

        // getFestivalHint is evaluated twice, once for the GameObject's active state and once for
        // the hint type.
        Notify.onRefresh = () => { GameObjectExtensions.SetActiveSafe(Notify.gameObject, getFestivalHint(Act.m_iParam2)); Notify.SetActiveType(getFestivalHint(Act.m_iParam2));};
        Notify.Register(UpdateHintType.eFestival);
	}

	/// <summary>
	/// Returns true when the player has no Festival entry in stageindex, or when the cave use count
	/// for param is below the festival max count. For example, a max of 3 with 2 used gives true,
	/// and 3 used gives false.
	/// </summary>
	public static bool getFestivalHint(int param)
	{
		int allcount = CommonData.Instance.getFestivalMaxCount(param);
		int fightcount = 0;
		if( Singleton<MainPlayer>.Instance.stageindex.ContainsKey(Game.BattleType.Festival) )
			fightcount = CommonData.Instance.getCaveUseCount(param);
		else
			return true;
		if(fightcount < allcount)	
			return true;
		else
			return false;
	}

}
