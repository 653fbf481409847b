/*
 * Tile for one special stage. On Start it derives six level IDs from stageID and gathers the
 * distinct boss-drop item IDs of those levels. It then either wires a click that hides the parent
 * list window and opens the difficulty selector, or grays the tile when the activity stage is
 * closed. Awake loads the gray shader and finds the owning window, and the click handler and the
 * closed branch both depend on these.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecialInstanceSlot : MonoBehaviour
{
    public int stageID;
    public UILabel m_ActivityName;
    public UITexture m_Texture;
    private UIButton m_button;
    private bool openTip;
    private Dictionary<int, Item> itemdic = new Dictionary<int, Item>();
    private List<int> levelID = new List<int>();
    private List<string> bossdropID = new List<string>();
    private Shader Gray;
    private UISpeciaInstance cui;
    void Awake()
    {
        Gray = Resources.Load("Shaders/Unlit - Transparent Colored (Gray)") as Shader;
        // Depends on the UISpeciaInstance sitting exactly four transform levels above this object.
        cui = transform.parent.parent.parent.parent.gameObject.GetComponent<UISpeciaInstance>();
    }

    void Start()
    {
        // m_button must be fetched before Init, which adds the click handler to it.
        m_button = GetComponent<UIButton>();
        m_ActivityName.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(stageID, "TitleID"));
        for (int i = 0; i < 6; i++)
        {
            // Example: stageID 3 gives 30101, 30201 and so on up to 30601.
            levelID.Add((stageID * 100 + (i + 1)) * 100 + 1);
        }
        for (int i = 0; i < levelID.Count; i++)
        {
            bossdropID.Add(CommonData.Instance.mLevelDrop.GetValue<string>(levelID[i], "BOSSDropID"));
        }
        for (int i = 0, cnt = bossdropID.Count; i < cnt; i++)
        {
            // Levels without a boss drop are skipped. The rest are parsed as drop-table IDs, and
            // each item ID is kept once with amount 1.
            if (string.IsNullOrEmpty(bossdropID[i]))
                continue;
            List<int> dropList = CommonData.Instance.mDropTable.GetValueList<int>(int.Parse(bossdropID[i]), "Drop_ItemID");
            for (int j = 0, count = dropList.Count; j < count; j++)
            {
                int dItemID = dropList[j];
                if (!itemdic.ContainsKey(dItemID))
                {
                    itemdic.Add(dItemID, new Item(dItemID, 1));
                }
            }
        }
        Init(Singleton<Main>.Instance.ActivityManager.IsActivityStageOpen(stageID));
    }


    private void Init(bool IsOpen)
    {
        if (IsOpen)
        {
            // The max count is read once here and captured by the click handler, not read again on
            // each click.
            int maxTimes = CommonData.Instance.getCaveMaxCount(stageID);
            m_button.onClick.Add(new EventDelegate(delegate()
            {
                                
                cui.Hide();
                GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UISelectDifficult");
                if(go != null)
                {
                    UISelectDifficult selectCUI = go.GetComponent<UISelectDifficult>();
                    // Sound and volume are copied from the list window so the selector keeps the
                    // same background music.
                    selectCUI.UIBackgroundSound = cui.UIBackgroundSound;
                    selectCUI.BGMVolume = cui.BGMVolume;
                    selectCUI.PlayUISound(string.Empty, this.cui.UIBackgroundSound, string.Empty, this.cui.BGMVolume, true);
                    selectCUI.Init(stageID, maxTimes);
                }
            
            }));
            // Hint counts are refreshed only for an open stage.
            Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eFestival);
            Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eCave);
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
        }
        else if(!IsOpen)
        {
            // A closed stage gets only the gray shader and no click handler.
            m_Texture.shader = Gray;
        }
    }
}
