/*
 * Drives the NGUI battle HUD for an ARAM-style match: team scores, a two-colour progress bar,
 * full-bar effects, and a stream of timed pop-up messages for kills, tower kills, quick resumes,
 * wiped teams and full runes. Initialize must run first; it loads the localized texts, prepares
 * the panels, and sets currentPanel so that later calls always have a panel to switch off. Each
 * public Set*Info method fills in its widgets, calls SetCurrentInfo to pick the panel and label
 * and set the text, then starts _SKillInfo. _SKillInfo holds the message, fades it out and hides
 * it. The flags isShowingKillInfo, isResetKillInfo, needThirdInfo and tempCampIndex let a newer
 * message cut off an older one, or wait until it is done.
 */
using UnityEngine;
using System.Collections;
using MExtensions;

public class HUDARAMInfo : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into killUIText and killUIGet, so the order of values must match the
    /// order of the keys in killUIGet. COUNT sets the size of killUIText.
    /// </summary>
    public enum ARAMInfos
    {
        KILL_ONE,
        KILL_TWO,
        KILL_THREE,
        KILL_FOUR,
        KILL_FIVE,
        DESTROY_TOWER,
        ALL_MPLAYER_DEAD,
        QUICK_RESUME,
        ON_TIME_DOUBLE_KILL,
        ON_TIME_TRIPLE_KILL,
        ON_RUNE_FULL,
        COUNT
    }

	public GameObject blueScoreAddSFX;
	public GameObject redScoreAddSFX;
	public GameObject blueFullSFX;
	public GameObject redFullSFX;

	public UISprite blueBar;

	public UISprite redBar;
	public UISprite light;
	public UISprite arrow;
	/// <summary>
	/// The panel and label the current message uses. SetCurrentInfo turns this panel off before it
	/// chooses the next one, and _SKillInfo fades whichever panel is current.
	/// </summary>
	private UIPanel currentPanel;
	private UILabel currentLabel;
	//<击杀信息>
	public GameObject killLabelObject;
    public UIPanel killLabelPanel;
    public UILabel killLabel;
	public UILabel playerRedName;
	public UILabel playerBlueName = null;
	public UITexture playerLeftTex;
	public GameObject playerLeftTexObject;
	public UITexture playerRightTex;
	public GameObject playerRightTexObject;
	//<击杀信息>
	
    public GameObject secondKillLabelObject;
    public UIPanel secondKillLabelPanel;
    public UILabel secondKillLabel;
	public GameObject secondPlayerLeftTexObject;
	public UITexture secondPlayerLeftTex;
	public GameObject thirdKillLabelObject;
    public UILabel thirdKillLabel;
	
	public GameObject infoLabelObject;
	public UIAnchor infoAnchor;

	public GameObject TimePos;

    public UILabel leftScoreLabel;
    public UILabel rightScoreLabel;
	/// <summary>
	/// Set by a new message while another is still on screen. The next _SKillInfo loop that sees it
	/// clears it, puts the current panel back to full alpha and stops, so the new message's
	/// coroutine takes over.
	/// </summary>
	private bool isResetKillInfo = false;
	private bool isShowingKillInfo	= false;
	/// <summary>
	/// True while a KILL_THREE, KILL_FOUR or KILL_FIVE message is up. While it is set, double and
	/// triple kills slide in as an extra line instead of replacing that message.
	/// </summary>
	private bool needThirdInfo		= false;
	private bool isDoubleKill		= false;
	
	public GameObject resumeObject;
	public UIPanel resumPanel;
	public UITexture resumeTex;
	public UILabel resumeRedName;
	public UILabel resumeBlueName;
	public UILabel resumeLabel;
	private string[] onTimeKillText;
	private string[] killUIText;
	
	/// <summary>
	/// Resting local y of the third label, taken in Initialize; _SDoubleKill slides the label from
	/// y = 0 to this value.
	/// </summary>
	float finishY;
	
    MString playerRedNameString = new MString(0, 32);
	MString playerBlueNameString = new MString(0, 32);
	private Vector3 namePosLeft = Vector3.zero;
	private Vector3 namePosRight = Vector3.zero;
	
	//<击杀信息>
	public float killingInfoBarShowingTime = 1.5f;
	//击杀信息>

	MString leftScoreString = new MString(0, 16);
	MString rightScoreString = new MString(0, 16);
	
	/// <summary>
	/// Index 0 is the double-kill text and index 1 the triple-kill text, used by ShowDoubleKill and
	/// ShowTripleKill.
	/// </summary>
	string[] onTimeKillUID = new string[]{ "UI20319", "UI20352"};
	
	/// <summary>
	/// One localization key for each ARAMInfos value before COUNT, in enum order; Initialize reads
	/// exactly COUNT of them.
	/// </summary>
	private string[] killUIGet = new string[]{
			"UI20317",
			"UI20319",
			"UI20321",
			"UI20322",
			"UI20323",
			"UI20324",
			"UI20320",
			"UI20345",
			"UI20319",
			"UI20352",
			"UI320035"};
	
	/// <summary>
	/// Camp name wrapped in NGUI colour markup, used as the {0} argument of the camp-based
	/// messages; campIndex is used directly as the index.
	/// </summary>
	string[] campUIText = new string[3];
	
	/// <summary>
	/// An ALL_MPLAYER_DEAD message waiting for the current one to end; -1 means nothing is waiting.
	/// </summary>
	private int tempCampIndex = -1;
	
	private float speed = 0.1f;
	private float displayRate = 0.5f;
	
    /// <summary>
    /// Call before any other method. It fills both text arrays, makes sure each kill object has a
    /// UIPanel, and hides that panel while leaving the object active. It zeroes the scores, stores
    /// where the name labels sit, and moves the HUD to screenCenter.
    /// </summary>
    public void Initialize(Vector3 screenCenter)
    {
		onTimeKillText = new string[onTimeKillUID.Length];
		
		for(int i = onTimeKillText.Length - 1; i >= 0; --i)
			onTimeKillText[i] = Localization.Get(onTimeKillUID[i]);
		
		killUIText = new string[(int)ARAMInfos.COUNT];
		for (int i = 0; i < killUIText.Length; ++i)
		{
            killUIText[i] = Localization.Get(killUIGet[i]);
		}

		// Slot 0 holds a fixed placeholder, and slots 1 and 2 hold localized camp names.
		campUIText[0] = "[FFFFFF]" + "None" + "[-]";
		campUIText[1] = "[4444FF]" + Localization.Get("UI20326") + "[-]";  //　蓝色
		campUIText[2] = "[FF4444]" + Localization.Get("UI20325") + "[-]";  //　红色
		
		// A panel that is neither assigned nor found is added, so killLabelPanel is never null
		// after this for a present object.
		if (killLabelObject != null)
		{
			if (killLabelPanel == null)
				killLabelPanel = killLabelObject.GetComponent<UIPanel>();
			
			if (killLabelPanel == null)
				killLabelPanel = killLabelObject.AddComponent<UIPanel>();
			
			killLabelPanel.enabled = false;
			killLabelObject.SetActive(true);
		}
		
		if (secondKillLabelObject != null)
		{
			if (secondKillLabelPanel == null)
				secondKillLabelPanel = secondKillLabelObject.GetComponent<UIPanel>();
			
			if (secondKillLabelPanel == null)
				secondKillLabelPanel = secondKillLabelObject.AddComponent<UIPanel>();
			
			secondKillLabelPanel.enabled = false;
			secondKillLabelObject.SetActive(true);
		}
		
		// The third line starts hidden and only appears through ShowDoubleKill or ShowTripleKill.
		if (thirdKillLabelObject != null)
		{
			thirdKillLabelObject.SetActive(false);
			
			if (thirdKillLabel != null)
			{
                thirdKillLabel.text = killUIText[(int)ARAMInfos.KILL_TWO];
			}
			
			finishY = thirdKillLabelObject.transform.localPosition.y;
		}
		
		if (infoLabelObject != null)
		{
			if (leftScoreLabel != null)
			{
				leftScoreLabel.text = "0";
			}
			if (rightScoreLabel != null)
			{
				rightScoreLabel.text = "0";
			}
			
			if (infoAnchor != null)
			{
				infoAnchor.enabled				= true;
				infoAnchor.runOnlyOnce			= true;
			}
			
			infoLabelObject.SetActive(true);
		}

		if (playerRedName != null)
		{
			namePosLeft = playerRedName.transform.localPosition;
		}
		
        if (playerBlueName != null)
        {
            namePosRight = playerBlueName.transform.localPosition;
        }
		
		transform.position = screenCenter;
		
		// A starting value, so the first SetCurrentInfo has a panel to disable.
		currentPanel = secondKillLabelPanel;
		currentLabel = secondKillLabel;
    }
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
	/// <summary>
	/// Writes the score through a reused MString and calls MarkAsChanged so NGUI redraws the label;
	/// leftScoreLabel must be assigned.
	/// </summary>
	public void SetScoreLeft(int score)
    {
        leftScoreString.ClearAppend_Int(score);
        leftScoreLabel.text = leftScoreString.ToString_NoGC();
		leftScoreLabel.MarkAsChanged();
    }
	
	public void SetScoreRight(int score)
    {
        rightScoreString.ClearAppend_Int(score);
        rightScoreLabel.text = rightScoreString.ToString_NoGC();
		rightScoreLabel.MarkAsChanged();
    }
	
	/// <summary>
	/// Shows one name at the left slot. PcCamp uses the blue label and clears the red one,
	/// EnemyCamp does the reverse, and any other camp changes nothing.
	/// </summary>
	void SetCampName(string playerName, CampType playerCamp)
	{
		if (playerCamp == CampType.PcCamp)
		{
			playerRedName.text = string.Empty;
            playerBlueNameString.Clear();
            playerBlueNameString.Append(playerName);
            playerBlueName.text = playerBlueNameString.ToString_NoGC();
			playerBlueName.MarkAsChanged();
			playerBlueName.transform.localPosition = namePosLeft;
		}
		else if (playerCamp == CampType.EnemyCamp)
		{
			playerBlueName.text	= string.Empty;
            playerRedNameString.Clear();
            playerRedNameString.Append(playerName);
            playerRedName.text = playerRedNameString.ToString_NoGC();
			playerRedName.MarkAsChanged();
			playerRedName.transform.localPosition = namePosLeft;
		}
	}
	
	/// <summary>
	/// Puts LeftName in the label of LeftCamp's colour at the left position, and RightName in the
	/// other label at the right position. For example, if LeftCamp is EnemyCamp, the red label goes
	/// left and the blue label goes right.
	/// </summary>
	void SetBothCampName(string LeftName, CampType LeftCamp, string RightName)
	{
		if (LeftCamp == CampType.PcCamp)
		{
            playerBlueNameString.Clear();
            playerBlueNameString.Append(LeftName);
            playerBlueName.text = playerBlueNameString.ToString_NoGC();
			playerBlueName.MarkAsChanged();
			playerBlueName.transform.localPosition = namePosLeft;
			
            playerRedNameString.Clear();
            playerRedNameString.Append(RightName);
            playerRedName.text = playerRedNameString.ToString_NoGC();
			playerRedName.MarkAsChanged();
			playerRedName.transform.localPosition = namePosRight;
		}
		else if (LeftCamp == CampType.EnemyCamp)
		{
            playerRedNameString.Clear();
            playerRedNameString.Append(LeftName);
            playerRedName.text = playerRedNameString.ToString_NoGC();
			playerRedName.MarkAsChanged();
			playerRedName.transform.localPosition = namePosLeft;
			
            playerBlueNameString.Clear();
            playerBlueNameString.Append(RightName);
            playerBlueName.text = playerBlueNameString.ToString_NoGC();
			playerBlueName.MarkAsChanged();
			playerBlueName.transform.localPosition = namePosRight;
		}
	}
	
	/// <summary>
	/// Shows the quick-resume panel with the player's portrait. The name goes into the label
	/// matching the camp, the other label is cleared, and CampType.None clears both.
	/// </summary>
	public void SetResumeInfo(Texture playerTex, CampType playerCamp, string playerName)
	{
		//已经存在击杀信息，重置击杀信息
		if (isShowingKillInfo)
			isResetKillInfo = true;
		
		if (!resumeObject.activeSelf)
			resumeObject.SetActive(true);
		
		switch (playerCamp)
		{
		case CampType.None:
			resumeRedName.text = string.Empty;
			resumeBlueName.text = string.Empty;
			break;
		case CampType.PcCamp:
			resumeRedName.text = string.Empty;
			resumeBlueName.text = playerName;
			break;
		case CampType.EnemyCamp:
			resumeRedName.text = playerName;
			resumeBlueName.text = string.Empty;
			break;
		}
		
		resumeTex.mainTexture = playerTex;
		
		SetCurrentInfo(ARAMInfos.QUICK_RESUME, (int)playerCamp);
		
		StartCoroutine(_SKillInfo());
	}
	
	/// <summary>
	/// 显示击杀一人的信息
	/// </summary>
	/// <param name='murdererTex'>
	/// 凶手头像
	/// </param>
	/// <param name='murdererName'>
	/// 凶手名字.
	/// </param>
	/// <param name='murdererCamp'>
	/// 凶手阵营.
	/// </param>
	/// <param name='injuredTex'>
	/// 受害者头像.
	/// </param>
	/// <param name='injuredName'>
	/// 受害者名字.
	/// </param>
	public void SetKillInfo(Texture murdererTex, string murdererName, CampType murdererCamp, Texture injuredTex, string injuredName)
    {
		//已经存在击杀信息，重置击杀信息
		if (isShowingKillInfo)
			isResetKillInfo = true;
		
		playerLeftTex.mainTexture = murdererTex;

		SetBothCampName(murdererName, murdererCamp, injuredName);

		if (!playerRightTexObject.activeSelf)
			playerRightTexObject.SetActive(true);

		playerRightTex.mainTexture = injuredTex;
		
		SetCurrentInfo(ARAMInfos.KILL_ONE);
		
		StartCoroutine(_SKillInfo());
	}
	
	/// <summary>
	/// If a message is showing, only remembers the camp, and _SKillInfo shows this message once the
	/// current hold ends or during its fade; otherwise it shows the message now.
	/// </summary>
	public void SetAllOurPlayerDeaded(CampType playerCamp)
	{
		if (isShowingKillInfo)
		{
			tempCampIndex = (int)playerCamp;
		}
		else
		{
	        if (secondPlayerLeftTexObject.activeSelf)
			    secondPlayerLeftTexObject.SetActive(false);
            
			tempCampIndex = -1;

			SetCurrentInfo(HUDARAMInfo.ARAMInfos.ALL_MPLAYER_DEAD, (int)playerCamp);
			
			StartCoroutine(_SKillInfo());
		}
	}
	
	/// <summary>
	/// 资源水晶集满之后的提示
	/// </summary>
	/// <param name='camp'>
	/// 阵营
	/// </param>
	public void SetRuneFullInfo(CampType camp)
	{
		//已经存在击杀信息，重置击杀信息
		if (isShowingKillInfo)
			isResetKillInfo = true;
		
		if (secondPlayerLeftTexObject.activeSelf)
			secondPlayerLeftTexObject.SetActive(false);
		
		SetCurrentInfo(ARAMInfos.ON_RUNE_FULL, (int)camp);
		
		StartCoroutine(_SKillInfo());
	}
	
	/// <summary>
	/// 显示击杀好几人的信息
	/// </summary>
	/// <param name='infos'>
	/// Infos.
	/// </param>
	/// <param name='playerTex'>
	/// Player tex.
	/// </param>
	public void SetKillInfo(ARAMInfos infos, Texture playerTex)
	{
		//已经存在击杀信息，重置击杀信息
		if (isShowingKillInfo)
			isResetKillInfo = true;
		
		// Multi-kill messages use the second panel with the left portrait shown; KILL_THREE to
		// KILL_FIVE also set needThirdInfo.
		if (!secondPlayerLeftTexObject.activeSelf)
			secondPlayerLeftTexObject.SetActive(true);
		
		secondPlayerLeftTex.mainTexture = playerTex;
		
		SetCurrentInfo(infos);
		
		StartCoroutine(_SKillInfo());
	}
	
	/// <summary>
	/// If a three-to-five kill message is up, the current message stays and the double-kill line
	/// slides in beneath it. Otherwise a standalone ON_TIME_DOUBLE_KILL message replaces whatever
	/// is showing.
	/// </summary>
	public void SetDoubleKillInfo(Texture playerTex)
	{
		//已经存在击杀信息，重置击杀信息
		if (!needThirdInfo && isShowingKillInfo)
			isResetKillInfo = true;
		
		if (!secondPlayerLeftTexObject.activeSelf)
			secondPlayerLeftTexObject.SetActive(true);
		
		secondPlayerLeftTex.mainTexture = playerTex;
		
		isDoubleKill = true;
		
		if (!needThirdInfo)
		{
            SetCurrentInfo(ARAMInfos.ON_TIME_DOUBLE_KILL);

            StartCoroutine(_SKillInfo());
		}
		else
		{
			ShowDoubleKill();	
		}
	}
	
	/// <summary>
	/// Works the same as SetDoubleKillInfo, but uses the triple-kill text and the
	/// ON_TIME_TRIPLE_KILL message.
	/// </summary>
	public void SetTripleKillInfo(Texture playerTex)
	{
		//已经存在击杀信息，重置击杀信息
		if (!needThirdInfo && isShowingKillInfo)
			isResetKillInfo = true;
		
		if (!secondPlayerLeftTexObject.activeSelf)
			secondPlayerLeftTexObject.SetActive(true);
		
		secondPlayerLeftTex.mainTexture = playerTex;
		
		isDoubleKill = true;
		
		if (!needThirdInfo)
		{
            SetCurrentInfo(ARAMInfos.ON_TIME_TRIPLE_KILL);

            StartCoroutine(_SKillInfo());
		}
		else
		{
			ShowTripleKill();
		}
	}
	
	public void SetDestroyTowerInfo(Texture playerTex, string playerName, CampType playerCamp)
    {
		//已经存在击杀信息，重置击杀信息
		if (isShowingKillInfo)
			isResetKillInfo = true;

		playerLeftTex.mainTexture = playerTex;

		SetCampName(playerName, playerCamp);
		
		// The text is formatted with the opposite camp: PcCamp becomes EnemyCamp, and any other
		// value becomes PcCamp.
		CampType tempCampType = (playerCamp == CampType.PcCamp)? CampType.EnemyCamp : CampType.PcCamp;

		if (playerRightTexObject.activeSelf)
			playerRightTexObject.SetActive(false);
		
		SetCurrentInfo(ARAMInfos.DESTROY_TOWER, (int)tempCampType);

		StartCoroutine(_SKillInfo());
    }
	
	/// <summary>
	/// Chooses the panel and label for the message, sets needThirdInfo, writes the localized text
	/// and shows the panel at alpha 1. A message type not listed in the switch keeps the previous
	/// panel and label.
	/// </summary>
	void SetCurrentInfo(ARAMInfos infos, int campIndex = -1)
	{
		//要把上一个的给不显示了
		currentPanel.enabled = false;
		
		switch (infos)
		{
		case ARAMInfos.QUICK_RESUME:
			currentPanel	= resumPanel;
			currentLabel	= resumeLabel;
			needThirdInfo	= false;
			break;
		case ARAMInfos.KILL_ONE:
		case ARAMInfos.DESTROY_TOWER:
			currentPanel	= killLabelPanel;
			currentLabel	= killLabel;		
			needThirdInfo	= false;
			break;
		case ARAMInfos.ALL_MPLAYER_DEAD:
		case ARAMInfos.ON_TIME_DOUBLE_KILL:
		case ARAMInfos.ON_TIME_TRIPLE_KILL:
		case ARAMInfos.ON_RUNE_FULL:
			currentPanel	= secondKillLabelPanel;
			currentLabel	= secondKillLabel;	
			needThirdInfo	= false;
			break;
		case ARAMInfos.KILL_THREE:
		case ARAMInfos.KILL_FOUR:
		case ARAMInfos.KILL_FIVE:
			currentPanel	= secondKillLabelPanel;
			currentLabel	= secondKillLabel;
			needThirdInfo	= true;
			break;
		}
		
		if (killUIText != null)
		{
			// Plain messages use the gradient, while camp-formatted messages turn it off so the
			// colour markup shows.
			if (infos == ARAMInfos.QUICK_RESUME)	{
				currentLabel.text = killUIText[(int)infos];
				currentLabel.applyGradient = true;	}
			else if (infos == ARAMInfos.DESTROY_TOWER ||
				infos == ARAMInfos.ALL_MPLAYER_DEAD ||
				infos == ARAMInfos.ON_RUNE_FULL)	{
				// With no camp (-1) the label keeps whatever text it already had.
				if (campIndex != -1)	{
					currentLabel.text = string.Format(killUIText[(int)infos], campUIText[campIndex]);
					currentLabel.applyGradient = false;	
				}
			}
			else	{
				currentLabel.text = killUIText[(int)infos];
				currentLabel.applyGradient = true;	}
		}
		
		currentPanel.enabled = true;
		currentPanel.alpha = 1.0f;
	}
	
	void ShowDoubleKill()
	{
        if (!thirdKillLabelObject.activeSelf)
			thirdKillLabelObject.SetActive(true);
		
		thirdKillLabel.text = onTimeKillText[0];
		
		StartCoroutine(_SDoubleKill());
	}
	
	/// <summary>
	/// Slides the third label from y = 0 toward finishY at 3 × finishY units per second, which
	/// takes about a third of a second. With finishY = -30 it moves at -90 per second and snaps to
	/// -30 once it passes below it. The snap test assumes finishY is below 0.
	/// </summary>
	IEnumerator _SDoubleKill()
	{
		//<显示的Label要上下滚动>
		Vector3 pos = thirdKillLabelObject.transform.localPosition;
		pos.y = 0;
		
		float dt = finishY * 3;
		float sign = finishY;
		while(pos.y != sign)
		{
			yield return null;

			pos.y += dt * Time.deltaTime;
			if (sign - pos.y > 0f)
				pos.y = sign;
			
			thirdKillLabelObject.transform.localPosition = pos;
		}
		
		isDoubleKill = false;
	}
	
	void ShowTripleKill()
	{
        if (!thirdKillLabelObject.activeSelf)
			thirdKillLabelObject.SetActive(true);
		
		thirdKillLabel.text = onTimeKillText[1];
		
		StartCoroutine(_SDoubleKill());
	}
	
	/// <summary>
	/// Shows a message for killingInfoBarShowingTime: a hold phase, then a fade phase of equal
	/// length, then the panel is hidden and the third line is turned off. It returns early on a
	/// reset, or to show a queued ALL_MPLAYER_DEAD message.
	/// </summary>
	IEnumerator _SKillInfo()
	{
		isShowingKillInfo = true;
		
		// With the default 1.5: time = 0.75, so rate = 1/0.75 ≈ 1.333 per second. The timer falls
		// from 0.75 to 0 in 0.75 × 0.75 = 0.5625 s.
		float time = killingInfoBarShowingTime * 0.5f, alpha = time, timer = time;
		time = 1.0f / time;
        while (timer > 0f)
        {
			timer -= Time.deltaTime * time;
            yield return null;
			
			if (isResetKillInfo)
			{
				isResetKillInfo = false;
				currentPanel.alpha = 1;
				yield break;
			}
        }

		needThirdInfo = false;
		isDoubleKill = false;
		
		// A waiting wipe-out message replaces this one right away and runs its own full display
		// cycle.
		if (tempCampIndex != -1)
		{
			if (secondPlayerLeftTexObject.activeSelf)
				secondPlayerLeftTexObject.SetActive(false);
			
			SetCurrentInfo(ARAMInfos.ALL_MPLAYER_DEAD, tempCampIndex);
			tempCampIndex = -1;
			
			StartCoroutine(_SKillInfo());
			yield break;
		}

		// alpha falls from time to 0 at the same rate, and alpha × rate maps it to a panel alpha
		// running from 1 to 0. With the default values, the fade lasts 0.5625 s.
		while (alpha > 0f)
		{
			alpha -= Time.deltaTime * time;
			
			currentPanel.alpha = alpha * time;
			yield return null;
			
			if (isResetKillInfo)
			{
				isResetKillInfo = false;
				currentPanel.alpha = 1;
				yield break;
			}
			
			if (tempCampIndex != -1)
			{
				if (secondPlayerLeftTexObject.activeSelf)
					secondPlayerLeftTexObject.SetActive(false);
				
				SetCurrentInfo(ARAMInfos.ALL_MPLAYER_DEAD, tempCampIndex);
				tempCampIndex = -1;
				
				StartCoroutine(_SKillInfo());
				yield break;
			}
		}
		// Reached only when the fade ends without a reset or a queued message. Clearing
		// isShowingKillInfo here lets the next message show without cutting this one off.
		currentPanel.alpha = 0f;
		currentPanel.enabled = false;

		if (thirdKillLabelObject.activeSelf)
			thirdKillLabelObject.SetActive(false);
		
		isShowingKillInfo		= false;
	}
	//击杀信息/>
	
	public void SetBar(float displayRate)
    {
        // The parameter hides the field of the same name; it is the blue share, from 0 to 1, and
        // red gets the rest.
        blueBar.fillAmount = displayRate;
        redBar.fillAmount = 1-displayRate;
        // Assumes the bar is pivoted at its centre: the left edge plus width × rate. For example,
        // x = 0, width = 200 and rate 0.25 give -100 + 50 = -50; the light and the arrow move
        // there.
        float x = blueBar.transform.localPosition.x - blueBar.width * 0.5f+ blueBar.width * displayRate;
		Vector3 pos = light.transform.localPosition;
	    pos.x = x;
	    light.transform.localPosition = pos;
		pos = arrow.transform.localPosition;
		pos.x = x;
	    arrow.transform.localPosition = pos;
	}

    /// <summary>
    /// Turning the object off and on again restarts whatever it plays when enabled, even if it is
    /// already active.
    /// </summary>
    public void ShowBlueFullSFX()
    {
        blueFullSFX.SetActive(false);
        blueFullSFX.SetActive(true);
    }
    public void ShowRedFullSFX()
    {
        redFullSFX.SetActive(false);
        redFullSFX.SetActive(true);
    }

}
