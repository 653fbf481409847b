/*
 * Shows one mail in full and lets the player claim its attachments. Init renders title and body
 * through pathString, splits attachments into currency and other items, spawns a slot for each
 * into two grids, and setWidget stacks text, currency and items vertically. The OK button claims
 * attachments through mail/attach and shows the reward dialog; the close button and both OK
 * outcomes call ReMakeBox before closing, and closing refreshes the mail hint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIMail : CUIWindow
{
    public UILabel Title;
    public UILabel Text;
    public UIWidget itemWidget;
    public UIWidget currencyWidget;
    public UIPanel scrollpanel;
    public UIButton closebtn;
    public UIButton OKBtn;
    UILabel Label;

    Mail mail;
    [HideInInspector]
    public UIWrapContent WrapContent;
    /// <summary>
    /// Must be assigned before either button is used, since OnUndo and OnokBtn invoke it directly.
    /// </summary>
    public Action ReMakeBox;
    public Action SetMailData;
    static Action cop;

    /// <summary>
    /// Every attachment goes into rewardlist and also into exactly one of the currency or item
    /// lists; setWidget sizes the grids from their counts.
    /// </summary>
    List<Item> currencylist = new List<Item>();
    List<Item> itemlist = new List<Item>();
    List<Item> rewardlist = new List<Item>();
    //==========================================================
    public override void Initialize()
    {
        // Places the scroll panel one depth above the window's own panel so its content draws on
        // top.
        scrollpanel.depth = this.GetComponent<UIPanel>().depth + 1;
        closebtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));

        OKBtn.onClick.Add(new EventDelegate(OnokBtn));

        onClose.Add(delegate()
        {
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eMail);
        });
    }

    // Get window prefab path
    public override string GetPath() { return "UILocal/Prefabs/Mail/UIMail"; }
    //按下返回鍵執行function
	public override bool OnUndo()
	{
		ReMakeBox();
		OnClose();
        return true;
    }

    public void Init(Mail mail)
    {
		Title.text = pathString(CommonData.Instance.GetLanguageString(mail.Title));
        Text.text = pathString(CommonData.Instance.GetLanguageString(mail.Context));
        this.mail = mail;

        // 報酬已領取秀出來的要說已領取
        OKBtn.GetComponentInChildren<UILabel>().text = Localization.Get("UI10002");

        // Mails without attachments keep the default button text and skip slot creation, but are
        // still laid out.
        if (mail.ItemList.Count > 0)
        {

            if (!mail.isAttachmentGot)
            {
                OKBtn.GetComponentInChildren<UILabel>().text = Localization.Get("UI100004");
            }else
            {
                OKBtn.GetComponentInChildren<UILabel>().text = Localization.Get("UI10002");
            }

            for (int i = 0, loopCount = mail.ItemList.Count; i < loopCount; i++)
            {
                Dictionary<string, string> itemDict = mail.ItemList[i];

                {
                    // Each attachment dictionary needs AttachmentID and a numeric Amount;
                    // int.Parse throws on a non-numeric amount.
                    Item item = new Item(itemDict["AttachmentID"], int.Parse(itemDict["Amount"]));

                    if (item.Type == ItemType.Currency)
                    {
                        currencylist.Add(item);
                    }
                    else
                    {
                        itemlist.Add(item);
                    }
                    rewardlist.Add(item);
                }
            }

            if (currencylist.Count > 0)
            {
                GameObject currencySprite = Resources.Load("UILocal/Prefabs/Mail/CurrencySlot") as GameObject;

                for (int i = 0, loopCount = currencylist.Count; i < loopCount; i++)
                {
                    Item item = currencylist[i];

                    // If a prefab fails to load its slots are skipped, yet setWidget still sizes
                    // for the listed count.
                    if (currencySprite != null)
                    {
                        GameObject newGo = NGUITools.AddChild(currencyWidget.GetComponentInChildren<UIGrid>().gameObject, currencySprite);

                        if (newGo != null)
                        {
                            CurrencySlot currencyslot = newGo.GetComponent<CurrencySlot>();
                            currencyslot.Init(item);
                        }
                    }
                }
            }

            if (itemlist.Count > 0)
            {
                GameObject itemssslot = Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject;

                for (int i = 0, loopCount = itemlist.Count; i < loopCount; i++)
                {
                    Item item = itemlist[i];

                    if (itemssslot != null)
                    {
                        GameObject newGo = NGUITools.AddChild(itemWidget.GetComponentInChildren<UIGrid>().gameObject, itemssslot);

                        if (newGo != null)
                        {
                            ItemSlot itemslot = newGo.GetComponent<ItemSlot>();
                            itemslot.SetItem(item, true);
							itemslot.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
                        }
                    }
                }
            }
        }

        setWidget();
    }

    void setWidget()
    {
        // The currency block starts right under the body text: the text's y in this window's space
        // minus its height.
        currencyWidget.transform.localPosition = new Vector3(0f, this.transform.InverseTransformPoint(Text.transform.position).y - Text.height);
        UIGrid currencyGrid = currencyWidget.GetComponentInChildren<UIGrid>();
        UIGrid itemGrid = itemWidget.GetComponentInChildren<UIGrid>();
        
        currencyWidget.ResetAndUpdateAnchors();
        itemWidget.ResetAndUpdateAnchors();

        currencyWidget.height = (int)(currencylist.Count * currencyGrid.cellHeight);

        int currencyWidgetHeight = currencyWidget.height / 2;

        // The item block sits below the currency block by half the currency block's height plus 5
        // units.
        itemWidget.transform.localPosition = new Vector3(0f, currencyWidget.transform.localPosition.y - currencyWidgetHeight - 5f, 0f);

        // Rows are count / maxPerLine + 1 with integer division, so 3 items at 4 per line give 1
        // row, 4 items give 2 and 0 items still reserve 1.
        itemWidget.height = (int)((itemlist.Count / itemGrid.maxPerLine + 1) * itemGrid.cellHeight);

        // Scrolling is enabled only when text, both blocks and the 5-unit gap exceed the panel's
        // height; the view is then reset to its start.
        int maillength = Text.height + currencyWidget.height + itemWidget.height + 5;

        if (maillength > scrollpanel.height) {
            scrollpanel.GetComponent<UIScrollView>().enabled = true;
        } else {
            scrollpanel.GetComponent<UIScrollView>().enabled = false;
        }

        currencyGrid.Reposition();
        itemGrid.Reposition();
        scrollpanel.GetComponent<UIScrollView>().ResetPosition();
    }

    void OnokBtn()
    {
        // Already claimed attachments need no request; the button only rebuilds the mailbox and
        // closes.
        if (!mail.isAttachmentGot) {
            Dictionary<string, string> paramHash = new Dictionary<string, string>();
            paramHash.Add("index", mail.MailIndex.ToString());

            CUIWebService.RequestWithConnectUI("mail/attach", MiniJSON.Json.Serialize(paramHash), true, true
                                               , (result) => {

                    // A positive errorcode shows the server message and leaves the mail and window
                    // untouched.
                    if (result.jsonValue.Get<int>("errorcode") > 0) {
                        Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                        return;
                    }

                    // The mail leaves the local list only after the server accepted the claim,
                    // then SetMailData lets the owner refresh.
                    Singleton<MainPlayer>.Instance.MailList.Remove(mail);

                    if (SetMailData != null) {
                        SetMailData();
                    }

                    Dictionary<string, object> map = result.jsonValue.GetMap();

                    // This local list shadows the itemlist field; it is built from the response
                    // map, each key an item id and each value its amount.
                    List<Item> itemlist = new List<Item>();

                    foreach (KeyValuePair<string, object> pair in map) {
                        Item i = new Item(pair.Key, Convert.ToInt32(pair.Value));
                        itemlist.Add(i);
                    }

                    Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, Localization.Get("UI120010"), itemlist,
                                                                    true,
                                                                    delegate() {
                        ReMakeBox();
                        OnClose();
                    }
                                                                   );
                }, null);
        }
        else {
            ReMakeBox();
            OnClose();
        }
    }

    /// <summary>
    /// Like MailSlot's version but with its own default color and one more rule: a bracket only
    /// counts as a tag when checkColorma sees six hex digits and a closing bracket; any other
    /// bracket is copied as plain text without toggling.
    /// </summary>
    string pathString(string s)
    {
        string newString = string.Empty;
        newString += ("[333333]");
        bool currcolorTag = false;

        for(int i = 0; i < s.Length; i++)
        {
            char ss = s[i];
            if (ss == '[')
            {
                if (!checkColorma(s, i))
                {
                    newString += ss;
                    continue;
                }

                if (!currcolorTag) 
                {
                    newString += "[-]";
                    currcolorTag = true;
                }
                else
                {
                    currcolorTag = false;
                }
            }
            else if (ss == ']' && !currcolorTag)
            {
                newString += ss;
                newString += "[333333]";
                continue;
            }

            newString += ss;
        }

        newString += "[-]";
        return newString;
    }

    /// <summary>
    /// True only when s[index] is followed by exactly six hex digits and a closing bracket at index
    /// + 7; [12ab3F] passes, while [12ab3] and text ending before index + 7 fail.
    /// </summary>
    bool checkColorma(string s, int index)
    {
        List<char> colorlist = new List<char>(){
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9','a','b','c','d','e','f','A','B','C','D','E','F'
        };

        if (index + 7 >= s.Length) {
            return false;
        }

        bool maybe = true;
        for(int i = index + 1; i < index + 7; i++)
        {
            if (!colorlist.Contains(s[i])) {
                maybe = false;
                break;
            }
        }

        if (maybe && s[index + 7] != ']') {
            maybe = false;
        }

        return maybe;
    }
    //==========================================================
}
