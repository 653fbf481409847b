/*
 * Shows the end-of-match result window. Init fills the score delta label, hands each side's record
 * to the left and right player panels, plays a win or loss animation, and wires the close and
 * share buttons. Closing, by button or by OnUndo, runs the stored finish callback when there is
 * one, and otherwise closes this window and its parent if set. The share button appears only after
 * a win in an ARAM battle with the share feature enabled; it logs in first if needed, and
 * otherwise captures and posts a screenshot.
 */
using UnityEngine;

public class UIARAMResult : CUIWindow
{
	public enum PlayerColor
	{
		Blue,
		Red,
	}
	public enum Result
	{
		Destroy,
		Score,
	}
	
	public UILabel m_Score;
	
	public UIARAMPlayerResult m_LeftResult;
	public UIARAMPlayerResult m_RightResult;
	
	public UIButton m_CloseButton;
	public UIButton m_ShareButton;
		
	public void Test()
	{
		// Sample data with no callback, so closing falls through to OnClose.
		this.Init(true, 1234, 56, Result.Destroy,
			new UIARAMPlayerResult.ARAMPlayerRecord(
				new UIARAMCharScore.ARAMRecord(new Hero(10101,1,1,1),0,1),
				new UIARAMCharScore.ARAMRecord(new Hero(10161,1,1,1),1,2),
				100),
			new UIARAMPlayerResult.ARAMPlayerRecord(
				new UIARAMCharScore.ARAMRecord(new Hero(10141,1,1,1),3,4),
				new UIARAMCharScore.ARAMRecord(new Hero(10061,1,1,1),5,6),
				99),
			null);
	}
	
	System.Action fnFinished;
	
	public void Init(bool win, int score, int add_score, Result result, UIARAMPlayerResult.ARAMPlayerRecord self, UIARAMPlayerResult.ARAMPlayerRecord enemy, System.Action onFinished)
	{
		// The local player is always blue on the left panel and the enemy red on the right,
		// whatever the outcome.
		PlayerColor selfcolor = PlayerColor.Blue;
		PlayerColor enemycolor = PlayerColor.Red;
		// set score
		m_Score.text = add_score>=0? "+"+add_score : add_score.ToString();
		
		// set player result
		m_LeftResult.Init(win, selfcolor, self);
		m_RightResult.Init(!win, enemycolor, enemy);
		
		// play result animation
		GetComponent<Animation>().Play(win? "UIARAMResult_lift":"UIARAMResult_right");
		
		// A null callback leaves any callback from an earlier Init in place, so a reused window
		// keeps the old finish action.
		if (null != onFinished)
		    fnFinished = onFinished;
		
		EventDelegate.Set(m_CloseButton.onClick, () =>
		{
			if (null != fnFinished)
				fnFinished();
			else
				OnClose();
		});
		
		m_ShareButton.GetComponentInChildren<UILabel>().text = Localization.Get(Singleton<Main>.Instance.GetShareButtonID());
		EventDelegate.Set(m_ShareButton.onClick, () => {
			// FB login if needed, otherwise share a screenshot
			if(!FacebookManager.IsLoggedIn)
			{
				Singleton<Main>.Instance.FBLoginForShare(
					(bool loginResult) => 
					{
						// Whatever the login result, only the label is refreshed; the user must
						// press share again to capture.
						m_ShareButton.GetComponentInChildren<UILabel>().text = Localization.Get(Singleton<Main>.Instance.GetShareButtonID());
					});
			}
			else
			{
				// The button is hidden while the capture runs and shown again in its callback.
				m_ShareButton.gameObject.SetActive(false);
				Singleton<ScreenShot>.Instance.Capture((ScreenShot.Info info) => {
					Debug.Log(info.TexturePath);
					m_ShareButton.gameObject.SetActive(true);
					Singleton<Main>.Instance.ShareFBPhoto(info.TextureFile, null);
				}, null, true);
			}
		});
		// Hiding first makes every Init reset the button, so it stays hidden unless all three
		// conditions hold.
		m_ShareButton.gameObject.SetActive(false);
		if(win 
			&& Singleton<BattleInfo>.Instance.BattleType == Game.BattleType.ARAM 
			&& CommonData.Instance.IsVersionEnable(VersionControl.FBShare))
		{
			m_ShareButton.gameObject.SetActive(true);
		}
	}
	
	public override  void Initialize ()
	{
		
	}
	
	public override string GetPath()
	{
		return "UILocal/Prefabs/UIARAMResult";
	}
	
	public override void OnClose()
	{
		if(m_Parent != null)
		{
			m_Parent.OnClose();
		}
		base.OnClose ();
	}
	
	public override bool OnUndo()
	{
		if(null != fnFinished)
			fnFinished();
		else
			OnClose();
		// Returning true reports the undo as handled here.
		return true;
	}
	
}
