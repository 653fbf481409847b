/*
 * Builds a mail record from a string-keyed object dictionary. Title and context go through UI tag
 * parsing, nonzero timestamps are converted to local times, and attachment items are stored as
 * string dictionaries. hasreward then reports whether an attachment is still unclaimed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Mail
{
	public bool isAttachmentGot;
	/// <summary>
	/// 发送内容
	/// </summary>
	public string Context = string.Empty;
	/// <summary>
	/// 发送人的ID
	/// </summary>
	public string SenderID = string.Empty;
	/// <summary>
	/// 接受人的ID
	/// </summary>
	public int ReceiverID;
	/// <summary>
	/// 系统邮件ID
	/// </summary>
	public int SystemID;
	/// <summary>
	/// 邮件编号（客户端暂时自定义用）
	/// </summary>
	public int MailIndex;
	/// <summary>
	/// 附件
	/// </summary>
	public List<Dictionary<string,string>> ItemList=new List<Dictionary<string, string>>(); 
	/// <summary>
	/// 附件
	/// </summary>
	public int AttachmentID;
	/// <summary>
	/// 发送时间
	/// </summary>
	public DateTime SendTime;
	public bool isRead;
	public DateTime ReadTime;
	public bool isDelete;
	public DateTime DeleteTime;
	public bool hasEndTime;
	public DateTime EndTime;

	public string IconName=string.Empty;
	public string Title=string.Empty;
	public Mail(Dictionary<string,object> obj)
	{
        this.Context = Singleton<CUIManager>.Instance.ParseUIContentTag(obj["context"].ToString());
		this.IconName = obj["iconName"].ToString();
        this.Title = Singleton<CUIManager>.Instance.ParseUIContentTag(obj["title"].ToString());
		this.SenderID =obj["senderID"].ToString();
		this.ReceiverID = Convert.ToInt32(obj["receiverID"]);
		this.SystemID = Convert.ToInt32(obj["systemID"]);
		this.MailIndex =Convert.ToInt32( obj["mailIndex"]);
		this.AttachmentID = Convert.ToInt32(obj["attachmentID"]);

		GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(obj["timeSend"]), ref SendTime);
		//当前时间为格林威治标准时间，经过转换后，会自动减去时区对应的时间，所以需要重新计算时间
		TimeSpan span =DateTime.Now-DateTime.UtcNow;
		SendTime = SendTime.AddSeconds(span.TotalSeconds);
		// A zero timestamp means the event has not happened. The flag then stays false and the
		// time keeps its default.
		if (Convert.ToInt64(obj["timeRead"])!=0)
		{
			this.isRead=true;
			GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(obj["timeRead"]), ref ReadTime);
		}
		if (Convert.ToInt64(obj["timeDelete"]) != 0)
		{
			this.isDelete = true;
			GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(obj["timeDelete"]), ref DeleteTime);
		}
		if(Convert.ToInt64(obj["endTime"])!=0)
		{
			hasEndTime=true;
			GLib.GUtTime.CTimeToLocalTime(Convert.ToInt64(obj["endTime"]), ref EndTime);
			EndTime=EndTime.AddSeconds(span.TotalSeconds);
		}

		if (obj["itemList"] != null)
		{
			// Each item is expected to be a Dictionary<string, object>, and every value is stored
			// as its ToString text.
			List<object> itemList = obj["itemList"] as List<object>;
			int i = 0, iLen = itemList.Count;
			for (; i < iLen; i++)
			{
				object itemDict = itemList[i];
				Dictionary<string, object> tmpItem = itemDict as Dictionary<string, object>;
				Dictionary<string, string> item = new Dictionary<string, string>();
				foreach (KeyValuePair<string, object> p in tmpItem)
				{
					item.Add(p.Key, p.Value.ToString());
				}
				ItemList.Add(item);
			}
		}
		// With no items, the mail counts as already collected. hasreward then returns false even
		// when AttachmentID is nonzero.
		if (ItemList.Count > 0)
		{
			this.isAttachmentGot = Convert.ToBoolean(obj["isAttachmentGot"]);
		}
		else
			this.isAttachmentGot = true;
	}

	/// <summary>
	/// Leaves the strings empty and the item list empty, with isAttachmentGot false.
	/// </summary>
	public Mail()
	{

	}
	/// <summary>
	/// True only when there is an item or a nonzero AttachmentID, and the attachment has not been
	/// collected.
	/// </summary>
	public bool hasreward()
	{
		return (ItemList.Count > 0|| AttachmentID != 0) && !isAttachmentGot;
	}
}
