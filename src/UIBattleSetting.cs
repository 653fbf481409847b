using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stage map window of normal and elite battles. Window is the panel holding the map: the map of
/// one stage (a UIBattleStageInfo prefab named by the stage's LevelGroup Icon), its title, its star
/// chests, the buttons to the stage before and after it, and the normal and elite tabs.
/// </summary>
public class UIBattleSetting : CUIWindow
{
    public GameObject Window;
    public UIButton NormalButton;
    public UIButton EliteButton;
    public UIButton PrevButton;
    public UIButton NextButton;
    public UILabel StageTitle;
    public UIBattleStarReward StarReward;

    private Game.BattleType m_eType = Game.BattleType.Normal;
    private int m_iStageID = 0;
    private GameObject m_Stage = null;

    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UIBattle";
    }

    public override void Initialize()
    {
        NormalButton.onClick.Add(new EventDelegate(OpenNormalBattleUI));
        EliteButton.onClick.Add(new EventDelegate(delegate()
        {
            if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Elite"))
                Singleton<CUIManager>.Instance.ShowSystemLock("Elite");
            else
                OpenEliteBattleUI();
        }));
        PrevButton.onClick.Add(new EventDelegate(delegate() { _ShowNeighbour(-1); }));
        NextButton.onClick.Add(new EventDelegate(delegate() { _ShowNeighbour(1); }));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Shows the stage holding levelID with a pointer on that level; openInfo opens the level's
    /// info window over the map (raids: with its sweep buttons). elite picks the elite tab.
    /// </summary>
    public void setBattleUI(int levelID, bool openInfo = false, bool elite = false, bool raids = false)
    {
        m_eType = elite ? Game.BattleType.Elite : BattleInfo.getLevelBattleType(levelID);
        _ShowStage(BattleInfo.getStageID(levelID), levelID);
        if (openInfo)
        {
            GameObject levelInfoObj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UILevelInfo", true, true, true, false);
            if (levelInfoObj != null)
            {
                Hide();
                levelInfoObj.GetComponent<UILevelInfo>().setLevelInfo(levelID, raids);
            }
        }
    }

    public void OpenNormalBattleUI()
    {
        _OpenNewest(Game.BattleType.Normal);
    }

    public void OpenEliteBattleUI()
    {
        _OpenNewest(Game.BattleType.Elite);
    }

    /// <summary>
    /// The stage of the newest open level of the type, or the type's first stage.
    /// </summary>
    private void _OpenNewest(Game.BattleType type)
    {
        m_eType = type;
        List<int> stages = _StageList();
        if (stages.Count == 0)
        {
            return;
        }
        int stageID = stages[0];
        List<int> levels = CommonData.Instance.mLevelTable.GetIDList();
        levels.Sort();
        foreach (int levelID in levels)
        {
            if (stages.Contains(BattleInfo.getStageID(levelID)) && Singleton<MainPlayer>.Instance.IsLevelOpen(levelID))
            {
                stageID = BattleInfo.getStageID(levelID);
            }
        }
        _ShowStage(stageID, 0);
    }

    /// <summary>
    /// The LevelGroup stages of the window's type, by ID.
    /// </summary>
    private List<int> _StageList()
    {
        List<int> stages = new List<int>();
        foreach (int stageID in CommonData.Instance.mLevelGroupTable.GetIDList())
        {
            if (CommonData.Instance.mLevelGroupTable.GetValue<int>(stageID, "Type", 0) == (int)m_eType)
            {
                stages.Add(stageID);
            }
        }
        stages.Sort();
        return stages;
    }

    private void _ShowNeighbour(int step)
    {
        List<int> stages = _StageList();
        int index = stages.IndexOf(m_iStageID) + step;
        if (index >= 0 && index < stages.Count)
        {
            _ShowStage(stages[index], 0);
        }
    }

    /// <summary>
    /// Replaces the map with the stage's, sets up its level nodes (CP and level nodes take the
    /// map's CpObj and LevelObj) and fills the title, the star chests and the stage buttons.
    /// </summary>
    private void _ShowStage(int stageID, int levelID)
    {
        m_iStageID = stageID;
        if (m_Stage != null)
        {
            Destroy(m_Stage);
        }
        string icon = CommonData.Instance.mLevelGroupTable.GetValue<string>(stageID, "Icon", string.Empty);
        m_Stage = NGUITools.AddChild(Window, Resources.Load("UILocal/Prefabs/Battle/" + icon) as GameObject);
        UIBattleStageInfo stageInfo = m_Stage.GetComponent<UIBattleStageInfo>();
        if (stageInfo != null)
        {
            stageInfo.StageID = stageID;
            stageInfo.uiwindow = this;
            foreach (UILevel level in stageInfo.LevelList)
            {
                level.setUP(level.Type == LevelType.CP ? stageInfo.CpObj : (level.Type == LevelType.Level ? stageInfo.LevelObj : null));
            }
            stageInfo.Init(false, levelID);
        }

        StageTitle.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(stageID, "NameID", string.Empty));

        Dictionary<int, int> stars = new Dictionary<int, int>();
        foreach (int id in CommonData.Instance.mLevelTable.GetIDList())
        {
            if (BattleInfo.getStageID(id) == stageID)
            {
                stars[id] = Singleton<MainPlayer>.Instance.GetStageRecordData(id, "Rank");
            }
        }
        StarReward.Init(stageID, stars, Depth + 2);

        List<int> stages = _StageList();
        PrevButton.gameObject.SetActiveSafe(stages.IndexOf(stageID) > 0);
        NextButton.gameObject.SetActiveSafe(stages.IndexOf(stageID) < stages.Count - 1);
    }
}
