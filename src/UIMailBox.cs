/*
 * Runs the mail box window, listing the player's mails in a wrapping scroll list drawn from a
 * filtered, sorted copy of the player's mail list. getUImailList builds that copy and makeBox
 * wires the wrap list to it, giving each slot callbacks to rebuild, sort or reload the list. The
 * claim-all button gathers every mail with unclaimed attachments, sends their ids in one request,
 * and on success removes those mails from the player's list, shows the rewards and rebuilds the
 * list. Closing the window refreshes the mail hint badge.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMailBox : CUIWindow
{
    public List<Mail> m_mailList = new List<Mail>();
    public UIWrapContent WrapContent;
    public UIPanel scrollpanel;
    public UIButton allAttach;

    /// <summary>
    /// maillist and ids are kept across a claim-all request and cleared in both the success and the
    /// error branch of its response.
    /// </summary>
    private List<Item> itemlist = new List<Item>();
    private List<MailSlot> slot = new List<MailSlot>();
    private List<Mail> maillist = new List<Mail>();
    private List<object> ids = new List<object>();

    public UIInfiniteScrollBar scrollBar;

    public override void Initialize()
    {
        // Gives the scroll panel the window panel's depth.
        scrollpanel.depth = GetComponent<UIPanel>().depth;

        getUImailList();
        makeBox();
        allAttach.onClick.Add(new EventDelegate(OnAllAttch));

        onClose.Add(() =>
        {
            CUIManager.Instance.UpdateHintUI(HintType.eMail);
        });
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Mail/UIMailBox";
    }

    /// <summary>
    /// Back navigation closes the window and returns true.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    private void makeBox()
    {
        WrapContent.GetComponentsInChildren<MailSlot>(slot);
        for (int i = 0, imax = slot.Count; i < imax; ++i)
        {
            slot[i].gameObject.SetActiveSafe(true);
        }
        // The wrap list uses indices from 0 down to -(count - 1), so five mails give -4 to 0; the
        // absolute value of an index is the position in m_mailList.
        WrapContent.maxIndex = 0;
        WrapContent.minIndex = -m_mailList.Count + 1;
        WrapContent.onInitializeItem = delegate (GameObject go, int Wrap, int index)
        {
            MailSlot mail = go.transform.GetComponentInChildren<MailSlot>();

            if (mail != null)
            {
                if (Mathf.Abs(index) < m_mailList.Count)
                {
                    mail.Go.gameObject.SetActiveSafe(true);
                    var data = m_mailList[Mathf.Abs(index)];
                    var languagekey = string.Empty;

                    try
                    {
                        // ParseUIContentTag can fail on the sender text, in which case the raw
                        // language string is shown instead.
                        languagekey = CUIManager.Instance.ParseUIContentTag(CommonData.Instance.GetLanguageString(data.SenderID));
                    }
                    catch
                    {
                        languagekey = CommonData.Instance.GetLanguageString(data.SenderID);
                    }

                    mail.Init(data, Mathf.Abs(index), languagekey);
                    // Each initialization adds Hide to the slot button's click list.
                    mail.button.onClick.Add(new EventDelegate(Hide));
                    mail.ResetMailBox = makeBox;
                    mail.SortMailBox = sortReadMail;
                    mail.SetMailData = getUImailList;
                }
                else
                {
                    mail.Go.gameObject.SetActiveSafe(false);
                }
            }
        };

        WrapContent.SortBasedOnScrollMovement();
        UIScrollView sv = scrollpanel.GetComponent<UIScrollView>();
        // Resets the clip offset and panel position so the list starts from the top after each
        // rebuild.
        scrollpanel.clipOffset = new Vector2(0f, 0f);
        scrollpanel.transform.localPosition = new Vector3(5f, 20f);
        WrapContent.Init();
        scrollBar.Reposition();

        // Scrolling turns off when the player has fewer than four mails, counted on the player's
        // full list and not the filtered copy.
        if (Singleton<MainPlayer>.Instance.MailList.Count < 4)
        {
            sv.enabled = false;
        }

        // An empty mail list shows a message whose confirmation closes the window.
        if (Singleton<MainPlayer>.Instance.MailList.Count == 0)
        {
            CUIManager.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI120009"), new EventDelegate(() =>
            {
                OnClose();
            }));
        }
    }

    private void OnAllAttch()
    {
        for (int i = 0, imax = m_mailList.Count; i < imax; ++i)
        {
            var maildata = m_mailList[i];

            // Only mails that have items and whose attachments are not yet taken are sent.
            if (maildata.ItemList.Count > 0 && !maildata.isAttachmentGot)
            {
                maillist.Add(maildata);
                ids.Add(maildata.MailIndex);
            }
        }

        if (maillist.Count > 0)
        {
            attachall();
        }
    }

    private void attachall()
    {
        Dictionary<string, object> view = new Dictionary<string, object>();
        view.Add("ids", ids);

        CUIWebService.RequestWithConnectUI("mail/attachall", MiniJSON.Json.Serialize(view), true, true, delegate (WebService.CWebServiceResult result)
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                maillist.Clear();
                ids.Clear();
                CUIManager.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
            }
            else
            {
                for (int i = 0, imax = maillist.Count; i < imax; ++i)
                {
                    // Claimed mails are removed from the player's list before the reward dialog
                    // opens, and the window is redrawn only when the dialog closes.
                    Singleton<MainPlayer>.Instance.MailList.Remove(maillist[i]);
                }

                Dictionary<string, object> data = result.jsonValue.GetMap();

                itemlist.Clear();

                // The response body is a map of item key to count; each pair becomes one reward
                // entry.
                foreach (KeyValuePair<string, object> item in data)
                {
                    Item itemtemp = new Item(item.Key, System.Convert.ToInt32(item.Value));
                    itemlist.Add(itemtemp);
                }

                maillist.Clear();
                ids.Clear();

                CUIManager.Instance.ShowRewardDialog(string.Empty, Localization.Get("UI120010"), itemlist, true, () =>
                 {
                     getUImailList();
                     makeBox();
                 });
            }
        });
    }

    private void sortReadMail()
    {
        m_mailList = Singleton<MainPlayer>.Instance.sortMail(m_mailList);
    }

    /// <summary>
    /// Mails with unclaimed attachments are capped at the MailBoxMaxAmount setting, in the order of
    /// the player's list, while mails without items are always kept. Mails whose attachments were
    /// already taken are left out. With a cap of 2 and three unclaimed mails, only the first two
    /// are listed. The result is then sorted by sortReadMail.
    /// </summary>
    private void getUImailList()
    {
        m_mailList.Clear();

        int counter = 0;

        int maxNum = int.Parse(CommonData.Instance.GetSetting("MailBoxMaxAmount"));

        for (int i = 0, imax = Singleton<MainPlayer>.Instance.MailList.Count; i < imax; ++i)
        {
            var ml = Singleton<MainPlayer>.Instance.MailList[i];

            if (ml.ItemList.Count > 0 && !ml.isAttachmentGot)
            {
                if (counter < maxNum)
                {
                    m_mailList.Add(ml);
                    ++counter;
                }
            }
            else if (ml.ItemList.Count == 0)
            {
                m_mailList.Add(ml);
            }
        }

        sortReadMail();
    }
}
