/*
 * Renders one mailbox row and opens the mail on click. Init sets icon, read state, expiry
 * countdown, title, send date and sender, and records the mail's position in the player's mail
 * list. Clicking an unread mail first marks it read on the server through mail/read and mirrors
 * that locally, then opens UIMail with this row's callbacks and asks the owner to re-sort.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MailSlot : MonoBehaviour {
    public UITexture icon;
    public UISprite newSprite;
    public UILabel title;
    public UILabel senderName;
    public UILabel sendTime;
    public GameObject Go;
    public UISprite BG;
    public GameObject readedLabel;
    public UILabel endDayLabel;
    public UIGrid timegrid;
    [HideInInspector]
    public int mailIndex;
    public Action ResetMailBox;
    public Action SortMailBox;
    public Action SetMailData;
  
    string resoursepath = "Texture/Icon/";
	public UIButton button;
	//==========================================================
	public void Init(Mail m, int MailIndex, string senderNameText){

		if(m.IconName != string.Empty){
			icon.mainTexture = Resources.Load(resoursepath + m.IconName) as Texture;
		}else{
			icon.mainTexture = Resources.Load(resoursepath + "ID_icon_p55") as Texture;
		}

        // Read mails swap the new marker for the read label and use the plain frame only when they
        // carry no attachments; unread mails always use the attachment frame.
        if (m.isRead)
        {
            newSprite.gameObject.SetActiveSafe(false);
            readedLabel.SetActiveSafe(true);

            if(m.ItemList.Count>0)
            {
                BG.spriteName = "ID_frame_03";
            }else
            {
                BG.spriteName = "ID_frame_03_a";
            }
        }else
        {
            newSprite.gameObject.SetActiveSafe(true);
            readedLabel.SetActiveSafe(false);
            BG.spriteName = "ID_frame_03";
        }

        // The countdown shows only for expiring mails for which hasreward returns false; the grid
        // is repositioned either way so the layout follows the label.
        if (m.hasEndTime&&!m.hasreward()){
            endDayLabel.gameObject.SetActiveSafe(true);
            // Days left are truncated toward zero then raised by one, so 2.5 days shows 3 and 0.3
            // days shows 1.
            int EndDay =(int)(m.EndTime-System.DateTime.Now).TotalDays+1;
            endDayLabel.text = Localization.Get("UI120024").Replace("%day",EndDay.ToString());
            timegrid.Reposition();
        }
        else
        {
            endDayLabel.gameObject.SetActiveSafe(false);
            timegrid.Reposition();
        }
        
		title.text = pathString(CommonData.Instance.GetLanguageString(m.Title));
		sendTime.text = string.Format("{0:yyyy/MM/dd}", m.SendTime.Date);
		mailIndex = Singleton<MainPlayer>.Instance.MailList.IndexOf(m);
		senderName.text = senderNameText;
		button = GetComponent<UIButton>();

		if(button != null){
            // Clearing first keeps a reused slot from stacking one click handler per Init call.
            button.onClick.Clear();
			button.onClick.Add(new EventDelegate(()=>{
                if (!Singleton<MainPlayer>.Instance.MailList[mailIndex].isRead)
                {
					Dictionary<string, string> paramHash = new Dictionary<string, string>();
					paramHash.Add("index", Singleton<MainPlayer>.Instance.MailList[mailIndex].MailIndex.ToString());
					
					// The request sends the server-side MailIndex, while the local list is still
					// addressed by mailIndex.
					CUIWebService.RequestWithConnectUI("mail/read", MiniJSON.Json.Serialize(paramHash), true, true
					                                   , (result)=>{
						// A positive errorcode shows the server message and leaves the mail unread
						// locally.
						if(result.jsonValue.Get<int>("errorcode") > 0){
							Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
							return;
						}

                        Singleton<MainPlayer>.Instance.MailList[mailIndex].ReadTime = System.DateTime.Now;
                        Singleton<MainPlayer>.Instance.MailList[mailIndex].isRead = true;
						newSprite.gameObject.SetActiveSafe(false);
						readedLabel.SetActiveSafe(true);

                        if (Singleton<MainPlayer>.Instance.MailList[mailIndex].ItemList.Count > 0)
                        {
                            BG.spriteName = "ID_frame_03";
                        }
                        else
                        {
                            BG.spriteName = "ID_frame_03_a";
                        }

                        openmail();
                        if (SortMailBox != null)
                        {
                            SortMailBox();
                        }
					});
                }
                else
                {
                    openmail();
                }
			}));
		}
    }

    void openmail()
    {
		GameObject go = Singleton<CUIManager>.Instance.ShowWindow(
			"UILocal/Prefabs/Mail/UIMail", ShowWindowParam.eHideBackWindow); 
		if(go != null){
			UIMail uimail = go.GetComponent<UIMail>();
			uimail.Init(Singleton<MainPlayer>.Instance.MailList[mailIndex]);
			uimail.ReMakeBox = ResetMailBox;
			uimail.SetMailData = SetMailData;
		}
    }

    /// <summary>
    /// Wraps text in a default color tag, closing it before a bracket that opens an embedded tag
    /// and reopening it after a closing bracket reached outside one; each opening bracket toggles
    /// that state. Example: a[X]b[-]c becomes [FFFAAA]a[-][X]b[-][FFFAAA]c[-].
    /// </summary>
    string pathString(string s)
    {
        string newString = string.Empty;
        string colorTag = "[FFFAAA]";
        newString += colorTag;

        bool currcolorTag = false;

        foreach (char ss in s)
        {
            if (ss == '[')
            {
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
                newString += colorTag;
                continue;
            }

            newString += ss;
        }

        newString += "[-]";
        return newString;
    }
    //==========================================================
}
