/*
 * Builds a modal message or confirm dialog. InitMessage hides Cancel and centers OK. InitDialog
 * labels both buttons with localized defaults and resizes the frame through SetText. Initialize
 * wires both buttons to OnClose, and caller delegates are appended after it. OnUndo replays the OK
 * handlers in message mode and the Cancel handlers otherwise. Helpers place currency icons and
 * cost rows below the text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowDialog : CUIWindow {
	public UIButton CancelBtn;
	public UIButton OKBtn;
	public UILabel Title,OKText,CancelText,Text;
	public UISprite Money,Background;
	public List<UISprite> CoinIcon;

	private bool ExitDialog,IsMessage;

	public void InitMessage(string ok, string title, string content, EventDelegate fn, DialogSetting setting = null)
	{
		if (String.IsNullOrEmpty(ok)){
			OKText.text = Localization.Get("LS7");
		}else{
			OKText.text = ok;
		}

		Title.text = title;

		Text.text = content;
		
		CancelBtn.gameObject.SetActiveSafe(false);

		// Moves OK to x 0 and keeps its height, since Cancel is hidden.
		OKBtn.gameObject.transform.localPosition=new Vector3(0,OKBtn.gameObject.transform.localPosition.y,0);

		IsMessage = true;

		// Appended rather than replacing, so the OnClose handler added by Initialize still runs.
		OKBtn.onClick.Add(fn);
	}
	public void InitDialog(string ok, string cancel, string title, string content, EventDelegate fnOK, EventDelegate fnCancel, DialogSetting setting=null)
	{
		if (String.IsNullOrEmpty(ok)){
			OKText.text = Localization.Get("LS7");
		}else{
			OKText.text = ok;
		}            

		if (String.IsNullOrEmpty(cancel)){
			CancelText.text = Localization.Get("LS8");
		}else{
			CancelText.text = cancel;
		}

        Title.text = title;
		// The font size must be applied before SetText, which reads Text.height to size the frame.
		if(setting!=null && setting.IsContentFontSize)
		{
			Text.fontSize = setting.ContentFontSize;
		}
		SetText(content);

        OKBtn.onClick.Add(fnOK);
        CancelBtn.onClick.Add(fnCancel);
	}

	public void SetExit()
	{
		ExitDialog = true;
	}

	public void ParseContent()
	{
		Singleton<CUIManager>.Instance.ParseContent(Text, null);
	}
	
	/// <summary>
	/// IconType 1 to 7 maps to CoinIcon indices 0 to 6, and any other value is ignored. A positive
	/// amount shifts the icon left 8 units per digit, so 250 moves it by -24.
	/// </summary>
	public void ShowCoinIcon(int IconType, int amount=0)
	{
		if (IconType < 1 || IconType > 7)
		{
			return;
		}
        
		CoinIcon[IconType - 1].gameObject.SetActiveSafe (true);

		if (amount > 0)
		{
			int n = amount.ToString().Length;

			CoinIcon[IconType - 1].transform.localPosition = CoinIcon[IconType - 1].transform.localPosition + new Vector3(-8, 0) * n;
		}
	}

	/// <summary>
	/// Each key selects icon key-1, and its value goes into that icon's child "Label". Icons stack
	/// downward from 20 units below the text, each one stepping by its scaled height.
	/// </summary>
	public void ShowCost(Dictionary<int, int> cost)
	{
		float posY = Text.transform.localPosition.y - Text.height - 20;

		foreach (KeyValuePair<int, int> pair in cost)
		{
			UISprite sp = CoinIcon[pair.Key - 1];
			sp.gameObject.SetActiveSafe(true);

			UILabel lbl = sp.transform.Find("Label").GetComponent<UILabel>();

			lbl.text = pair.Value.ToString();

			sp.transform.localPosition = new Vector3(sp.transform.localPosition.x, posY, sp.transform.localPosition.z);
			posY -= sp.transform.localScale.y * sp.height;
		}
	}

	/// <summary>
	/// Grows the dialog by however much the text exceeds 102, or 143 without a title. For example,
	/// a height of 142 gives n=40: the background grows by 40, the window rises 20 (integer n/2),
	/// and both buttons drop 40.
	/// </summary>
	public void SetText(string text, bool noTitle = false)
	{
		int n = 0;
		Text.text = text;

		int standardHeight = 102;
		if (noTitle) standardHeight += 41; 


		if (Text.height > standardHeight)
		{
			n = Text.height - standardHeight;
		}
				
		Background.height += n;
		transform.localPosition += new Vector3(0, n / 2, 0);
		OKBtn.transform.localPosition -= new Vector3(0, n, 0);
		CancelBtn.transform.localPosition -= new Vector3(0, n, 0);
	}

	public override void Initialize()
	{
		if (CancelBtn != null){
			CancelBtn.onClick.Add(new EventDelegate(this.OnClose));
		}
		OKBtn.onClick.Add(new EventDelegate(this.OnClose));
	}

	public override string GetPath()
	{
        return "UILocal/Prefabs/WindowDialog";
	}
	public override bool OnUndo()
	{
		if(IsMessage)
		{
			EventDelegate.Execute(OKBtn.onClick);
		}
		else
		{
			EventDelegate.Execute(CancelBtn.onClick);
		}
		return true;
	}

	//dialog 獨特類型設置
	public class DialogSetting
	{
		bool _bContentFontSize;
		public bool IsContentFontSize { get { return _bContentFontSize; } }
		
		public int _iContentFontSize;
		/// <summary>
		/// Setting this also raises the flag InitDialog checks; assigning _iContentFontSize
		/// directly leaves the flag false.
		/// </summary>
		public int ContentFontSize
		{
			get { return _iContentFontSize; }
			set { _bContentFontSize = true; _iContentFontSize = value; }
		}
	}
}
