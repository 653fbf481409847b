/*
 * Shows one arena story level in the scrolling list and starts that level when it is tapped.
 * SettingsUI runs for each wrap item, and it can run again on the same slot with another id. Each
 * run rebinds the button and stores the level id. It picks the Normal, Clear or Limit look from
 * the player's stage record and unlock state, swaps in the level's icon prefab and sets the
 * localized level name. The button opens the team screen; its confirm callback stores the team
 * group and level power in BattleInfo, then enters the instance and moves to the fight scene.
 */
using UnityEngine;
using System;
using System.Linq;

public class UIBattleAramSlot : MonoBehaviour
{
    public UILabel _Limit_Label;
    public UILabel _Level_Name;
    public UIButton _Main_Btn;
    public GameObject _main_Icon;
    public GameObject _Normal_UI;
    public GameObject _Clear_UI;
    public GameObject _Limit_UI;

    public UIPanel up1;
    public UIPanel up2;
    public UIPanel up3;

    public int _levelID;

    string resoursepathhero = "UILocal/Prefabs/HeroTexture/";

    /// <summary>
    /// d is the owning window's depth plus one, and the three panels are stacked above it in order.
    /// </summary>
    public void SettingsUI(int id, int d )
    {
        up1.depth = d + 1;
        up2.depth = d + 2;
        up3.depth = d + 3;
        // Clearing first keeps a reused slot from collecting handlers. The handler reads _levelID
        // only when clicked, so it uses the id assigned below and not one from an earlier call.
        _Main_Btn.onClick.Clear();
        _Main_Btn.onClick.Add(new EventDelegate(() =>
        {
            GameObject uiTeam = (Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true));
            if (uiTeam != null)
            {
                UITeam script = uiTeam.GetComponent<UITeam>();
                script.levelID = _levelID;
                script.Init(CommonData.Instance.mLevelTable.GetValue<int>(_levelID, "Team"), 0, () =>
                {
                    Singleton<BattleInfo>.Instance.teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(_levelID, "Team");
                    Singleton<BattleInfo>.Instance.LevelPower = BattleInfo.getLevelPower(_levelID);
                    Singleton<BattleInfo>.Instance.EnterInstance(_levelID, () =>
                  {
                      Singleton<BattleInfo>.Instance.ToFightingScene(true);
                  }, true);
                }, UITeam.UIType.ARAMEnterFight);
            }
        }));

        this._levelID = id;
        

        NewGuideButton.AddNewGuideButton(_Main_Btn.gameObject, "Button", _levelID.ToString(), "Story", null, true);

        switch (CheckStageState())
        {
            case State.Normal:
                SetNormal();
                break;
            case State.Clear:
                SetClear();
                break;
            case State.Limit:
                SetLimit();
                break;
        }
        // GetComponentsInChildren includes _main_Icon itself at index 0, so index 1 is the first
        // child, which is the icon added by an earlier call if there was one.
        Transform[] component = _main_Icon.GetComponentsInChildren<Transform>();
        if(component.Count()>1)
        {
            Destroy(component[1].gameObject);
        }

        // The UIButton on the loaded prefab is disabled before copying. The prefab's local
        // position is then applied to the copy, because NGUITools.AddChild resets the new child's
        // transform.
        GameObject temp =  Resources.Load(resoursepathhero + "S_" + Convert.ToString(_levelID)) as GameObject;
        UIButton btn = temp.GetComponent<UIButton>();
        if (btn != null)
        {
            btn.enabled = false;
        }
        Vector3 vector = temp.transform.localPosition; 
        GameObject tttt = NGUITools.AddChild(_main_Icon, temp);
        tttt.transform.localPosition = vector;

        _Level_Name.text = Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(id, "LevelNameID"));
    }

    /// <summary>
    /// A clear count above zero takes priority over the unlock check; a level that is neither
    /// cleared nor open gets Limit.
    /// </summary>
    private State CheckStageState()
    {
        if (Singleton<MainPlayer>.Instance.GetStageRecord(_levelID) != null && Singleton<MainPlayer>.Instance.GetStageRecord(_levelID)["Clear"] > 0)
        {
            return State.Clear;
        }
        else if (Singleton<MainPlayer>.Instance.IsLevelOpen(_levelID))
        {
            return State.Normal;
        }
        else
        {
            return State.Limit;
        }
    }
    void SetNormal()
    {
        _Normal_UI.SetActiveSafe(true);
        up2.gameObject.SetActiveSafe(false);
    }
    void SetClear()
    {
        up2.gameObject.SetActiveSafe(true);
        _Clear_UI.SetActiveSafe(true);
        _Normal_UI.SetActiveSafe(false);
        _Limit_UI.SetActiveSafe(false);
    }
    /// <summary>
    /// Limit shows the level's tip text in the UI10003 format and removes the click handler, so
    /// tapping a locked slot does nothing.
    /// </summary>
    void SetLimit()
    {
        up2.gameObject.SetActiveSafe(true);
        _Clear_UI.SetActiveSafe(false);
        _Normal_UI.SetActiveSafe(false);
        _Limit_UI.SetActiveSafe(true);

        var tipstring = CommonData.Instance.mLevelTable.GetValue<string>(_levelID, "LevelTipID");
        _Limit_Label.text = string.Format(Localization.Get("UI10003"), Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(_levelID, "LevelTipID")));
        _Main_Btn.onClick.Clear();
    }

    enum State
    {
        Normal,
        Clear,
        Limit,
    }
}
