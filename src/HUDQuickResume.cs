/*
 * Shows a resume button whose cost depends on what the player can afford: items are preferred,
 * then gems, otherwise a not-enough message with the button disabled. Init must run first: it
 * reads the costs from settings, fills the labels and registers the click, and until then OnEnable
 * does nothing. A click pays only while SetUseable has allowed it and the player still has enough,
 * and it counts each kind of resume in PlayerPrefs before calling ResumeMainPC.
 */
using UnityEngine;

/// <summary>
/// 快速恢复
/// </summary>
public class HUDQuickResume : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys for the counts of item and gem resumes; DeleteSave removes both.
    /// </summary>
    public static readonly string ItemResumeCountKey = "ItemResumeCount";
    public static readonly string GemResumeCountKey = "GemResumeCount";

    private enum EType
    {
        None,

        Item,
        Gem,
        NotEnough,
    }

    private EType eType;
    private int itemResumeCount;
    private int gemResumeCount;

    private TELRIRELMainController mainCtrl;

    public BoxCollider boxCollider;
    public UIButton uiButton;

    public GameObject itemInfo;
    public GameObject gemInfo;
    public GameObject gemNotEnough;

    public UILabel resumeLabel;
    public UILabel itemInfoCostLabel;
    public UILabel itemInfoCostLabel2;
    public UILabel gemInfoCostLabel;
    public UILabel gemInfoCostLabel2;
    public UILabel gemNotEnoughLabel;
    public UIPanel panel;

    private string itemID;
    private int resumeItemCost;
    private uint resumeGemCost;

    /// <summary>
    /// False until SetUseable(true), so clicks are ignored by default.
    /// </summary>
    private bool useable;


    void OnButtonClick()
    {
        if (!useable)
        {
            return;
        }
        switch (eType)
        {
            case EType.None:
                break;
            case EType.Item:
                // The balance is checked again at click time since it may have changed after
                // Refresh chose the mode.
                if (Singleton<MainPlayer>.Instance.GetItemAmountByID(itemID) >= resumeItemCost)
                {
                    Singleton<MainPlayer>.Instance.DeleteItem(itemID, resumeItemCost, false);
                    itemResumeCount = PlayerPrefs.GetInt(ItemResumeCountKey, 0) + 1;
                    // The count written is the stored count plus one.
                    PlayerPrefs.SetInt(ItemResumeCountKey, itemResumeCount);
                    mainCtrl.ResumeMainPC();
                }
                break;
            case EType.Gem:
                // The gem balance is compared with an unsigned cost read from settings.
                if (Singleton<MainPlayer>.Instance.Gem >= resumeGemCost)
                {
                    Singleton<MainPlayer>.Instance.Gem -= resumeGemCost;
                    gemResumeCount = PlayerPrefs.GetInt(GemResumeCountKey, 0) + 1;
                    PlayerPrefs.SetInt(GemResumeCountKey, gemResumeCount);
                    mainCtrl.ResumeMainPC();
                }
                break;
            case EType.NotEnough:
                break;
        }
    }

    public void Init(TELRIRELMainController mainCtrl)
    {
        this.mainCtrl = mainCtrl;

        // The click handler is registered here rather than in OnEnable, so only an initialised
        // component can act on clicks.
        uiButton.onClick.Add(new EventDelegate(OnButtonClick));

        itemID = CommonData.Instance.GetSetting("ResumeItemID");
        // int.Parse and uint.Parse throw if the setting is not a valid number, and uint.Parse also
        // throws on a negative value.
        resumeItemCost = int.Parse(CommonData.Instance.GetSetting("ResumeItemCost"));
        resumeGemCost = uint.Parse(CommonData.Instance.GetSetting("ResumeGemCost"));

        resumeLabel.text = Localization.Get("UI20346");
        itemInfoCostLabel.text = Localization.Get("UI20347");
        // Cost labels show the amount after an x, for example x3 for a cost of 3.
        itemInfoCostLabel2.text = "x" + resumeItemCost;
        gemInfoCostLabel.text = Localization.Get("UI20347");
        gemInfoCostLabel2.text = "x" + resumeGemCost;
        gemNotEnoughLabel.text = Localization.Get("UI20348");

        ConditionEType();
        Refresh();
    }

    /// <summary>
    /// Items take priority even when gems would also cover the cost: with 2 items at a cost of 1
    /// the mode is Item whatever the gem balance.
    /// </summary>
    private void ConditionEType()
    {
        // s02e05la需求: 优先消耗道具.
        if (Singleton<MainPlayer>.Instance.GetItemAmountByID(itemID) >= resumeItemCost)
        {
            eType = EType.Item;
        }
        else if (Singleton<MainPlayer>.Instance.Gem >= resumeGemCost)
        {
            eType = EType.Gem;
        }
        else
        {
            eType = EType.NotEnough;
        }
    }

    /// <summary>
    /// The collider is enabled only in the Item and Gem modes, so the button cannot be pressed in
    /// None or NotEnough.
    /// </summary>
    private void Refresh()
    {
        switch (eType)
        {
            case EType.None:
                {
                    itemInfo.SetActive(false);
                    gemInfo.SetActive(false);
                    gemNotEnough.SetActive(false);
                    boxCollider.enabled = false;
                }
                break;
            case EType.Item:
                {
                    itemInfo.SetActive(true);
                    gemInfo.SetActive(false);
                    gemNotEnough.SetActive(false);
                    boxCollider.enabled = true;
                }
                break;
            case EType.Gem:
                {
                    itemInfo.SetActive(false);
                    gemInfo.SetActive(true);
                    gemNotEnough.SetActive(false);
                    boxCollider.enabled = true;
                }
                break;
            case EType.NotEnough:
                {
                    itemInfo.SetActive(false);
                    gemInfo.SetActive(false);
                    gemNotEnough.SetActive(true);
                    boxCollider.enabled = false;
                }
                break;
        }
    }

    void OnEnable()
    {
        if (mainCtrl == null)
        {
            return;
        }

        // The mode is recomputed each time the object is shown, so balances changed while it was
        // hidden are reflected.
        ConditionEType();
        Refresh();
    }

    /// <summary>
    /// After deletion both counts are read as 0 again, as the next click starts from the default.
    /// </summary>
    public static void DeleteSave()
    {
        PlayerPrefs.DeleteKey(ItemResumeCountKey);
        PlayerPrefs.DeleteKey(GemResumeCountKey);
    }

    public void SetUseable(bool useable)
    {
        this.useable = useable;
    }
}
