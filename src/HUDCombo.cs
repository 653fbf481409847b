/*
 * Shows a combo counter as four digit sprites that count up toward the real hit total, then fade
 * out and, for large combos, play an enlarged shaking burst with a voice line. plusCombo adds hits
 * and ShowCombo reopens the display window. Update runs a small state machine on _fWaitSeconds,
 * _bStartHide and _bStartComboAction: it counts while time remains, starts a fade once the time
 * runs out, and after alpha reaches zero resets the counts and may launch SComboAction. Voice
 * files come from setting lists, one per threshold, and isComboActioning blocks overlapping plays
 * for five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using MExtensions;
using UnityEngine;

public class HUDCombo : MonoBehaviour
{
	private GameObject m_gameObject;
	private Transform m_transform;
	public UIAnchor anchor;
	public TweenAlpha tweenAlpha;
	public bool Enable = false;
	/// <summary>
	/// Length of the shake burst, measured on PauseController.CtrlTime.
	/// </summary>
	private const float ActionWaitTime = 2.0f;

	private int _iComboValue = 0; //實際數字
	private int currentValue; //動畫數字

	public UIPanel _pPanel = null;
	public UISprite _pComboNum1 = null;
	public UISprite _pComboNum10 = null;
	public UISprite _pComboNum100 = null;
	public UISprite _pComboNum1000 = null;

	public string _fspComboNum1 = "Num_1";
	public string _fspComboNum10 = "Num_10";
	public string _fspComboNum100 = "Num_100";
	public string _fspComboNum1000 = "Num_1000";

	/// <summary>
	/// Display time left before fading; it starts at 3 and ShowCombo sets it to 0.3.
	/// </summary>
	private float _fWaitSeconds = 3.0f;
	private bool _bStartHide = false;
	private bool _bStartComboAction = false;

	const int shakeAmount = 50;
	private float shareOffsetX;
	private float shareOffsetY;
	private Vector3 shakeOrigin;

	/// <summary>
	/// Set by ShowCombo so that a running burst stops after its current frame.
	/// </summary>
	bool breakAction = false;
	/// <summary>
	/// 連擊的次數對應的特效
	/// </summary>
	[HideInInspector]
	public int[] _ComboActionCount = new int[] { 100, 200, 300, 500 };

	/// <summary>
	/// One array of voice file names per entry of _ComboActionCount, filled lazily by
	/// InitComboActionSound.
	/// </summary>
	public string[][] ComboActionSoundName = new string[4][];

	public int GetComboValue
	{
		get { return currentValue; }
	}

	private void OnDestroy()
	{
		_pPanel = null;
		_pComboNum1 = null;
		_pComboNum10 = null;
		_pComboNum100 = null;
		_pComboNum1000 = null;
		m_transform = null;
		MRelease.ClearAllObjectPoint(this);
	}

	// Use this for initialization
	private void Start()
	{
		if (m_gameObject == null)
		{
			m_gameObject = gameObject;
		}

		if (m_transform == null)
		{
			m_transform = transform;
		}

		if (_pComboNum1 != null)
		{
			_pComboNum1.enabled = true;
		}

		if (_pComboNum10 != null)
		{
			_pComboNum10.enabled = true;
		}

		if (_pComboNum100 != null)
		{
			_pComboNum100.enabled = true;
		}

		if (_pComboNum1000 != null)
		{
			_pComboNum1000.enabled = true;
		}

		if (!m_gameObject.activeSelf)
		{
			m_gameObject.SetActive(true);
		}

		// Starts invisible; ShowCombo raises alpha once there are at least two hits.
		_pPanel.alpha = 0;
		anchor.enabled = true;
	}

	// Update is called once per frame
	private void Update()
	{
		if (!Enable)
		{
			return;
		}

		if (PauseController.Instance.IsPauseGame)
		{
			return;
		}

		// Scaled by TimeFlowSpeed so slow motion slows the countdown; a paused game freezes it
		// completely.
		_fWaitSeconds -= Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
		// On the first frame after expiry, alpha tweens from its current value to 0 over one
		// second. The return skips the other branches for that frame.
		if (_fWaitSeconds < 0 && !_bStartHide)
		{
			_bStartHide = true;
			_pPanel.alpha = 1;
			tweenAlpha.duration = 1;
			tweenAlpha.from = tweenAlpha.value;
			tweenAlpha.to = 0;
			tweenAlpha.ResetToBeginning();
			tweenAlpha.method = UITweener.Method.EaseOut;
			tweenAlpha.steeperCurves = true;
			tweenAlpha.Play(true);
			return;
		}
		else if (_fWaitSeconds >= 0)
		{
			// The shown number rises by one per frame and never counts down, so a jump from 0 to
			// 120 takes 120 frames to display.
			if (currentValue != _iComboValue && currentValue < _iComboValue)
			{
				++currentValue;
			}

			ChangeImages();
		}
		else if (_pPanel.alpha == 0 && !_bStartComboAction)
		{
			// Reached once the fade has finished. A shown value above the first threshold (100)
			// scales up by 1.2 and starts the burst. In every case both counts reset, and
			// _bStartComboAction keeps this branch from running again until ShowCombo or the end
			// of the burst clears it.
			if (GetComboValue > ComboActionCount)
			{
				m_transform.localScale *= 1.2f;
				StartCoroutine(SComboAction());
			}

			_iComboValue = 0;
			currentValue = 0;
			_bStartComboAction = true;
		}
	}

	private IEnumerator SComboAction()
	{
		// The voice is requested with a 0.5 delay.
		ComboAction(0.5f);
		// Sound.
		Singleton<GameSoundManager>.Instance.PlaySoundUI("Battle_Combo", 0.0f, false);

		// Runs for ActionWaitTime (2) units of CtrlTime rather than Time.time.
		float timer = PauseController.Instance.CtrlTime + ActionWaitTime;
		shakeOrigin = m_transform.localPosition;
		breakAction = false;
		while (timer > PauseController.Instance.CtrlTime)
		{
			if (_pPanel.alpha != 1f)
			{
				_pPanel.alpha = 1f;
			}

			// ugui place.
			ComboShaking();
			yield return null;

			// A ShowCombo during the burst ends the loop early, restoring scale and the anchor but
			// not shakeOrigin.
			if (breakAction)
			{
				_bStartComboAction = false;
				m_transform.localScale = Vector3.one;
				breakAction = false;
				anchor.enabled = true;
				yield break;
			}
		}

		// ugui place.
		_pPanel.alpha = 0.0f;
		// Normal end: hide the panel and restore scale and the pre-shake position.
		m_transform.localScale = Vector3.one;
		m_transform.localPosition = shakeOrigin;
		anchor.enabled = true;
		_bStartComboAction = false;
	}

	public void ComboShaking()
	{
		float duration = 0.2f;
		// PingPong gives 0 to 0.2, and halving gives t 0 to 0.1, so each offset is at most 5 of
		// shakeAmount 50. Offsets are applied to the position held when the shake started.
		float t = Mathf.PingPong(Time.time * Random.value, duration) / 2.0f;
		shareOffsetX = Mathf.Lerp(0f, shakeAmount, t);

		t = Mathf.PingPong(Time.time * Random.value, duration) / 2.0f;
		shareOffsetY = Mathf.Lerp(0f, shakeAmount, t);

		m_transform.localPosition = new Vector3(
			shakeOrigin.x + shareOffsetX, shakeOrigin.y + shareOffsetY,
			shakeOrigin.z);
	}

	/// <summary>
	/// 冒泡算法  轉換名字
	/// </summary>
	private int changeName(int Input)
	{
		// Digits 1 to 9 become 10 - d and 0 is unchanged, so 3 becomes 7; the result is appended
		// to the sprite prefix in ChangeImages.
		if (Input != 0 && Input != 10)
		{
			Input = 10 - Input;
		}

		return Input;
	}

	public void ShowCombo()
	{
		// Clamped to 9999, the largest value four digits can show. A total of 0 or 1 shows
		// nothing.
		_iComboValue = Mathf.Clamp(_iComboValue, 0, 9999);

		if (_iComboValue <= 1)
		{
			return;
		}

		tweenAlpha.enabled = false;
		// Reopens the display window at 0.3 seconds and cancels any fade in progress.
		_fWaitSeconds = 0.3f;
		_bStartHide = false;

		// Interrupts any running burst and resets its scale.
		breakAction = true;
		_pPanel.alpha = 1;
		m_transform.localScale = Vector3.one;
		_bStartComboAction = false;

		if (!m_gameObject.activeSelf)
		{
			m_gameObject.SetActive(true);
		}
	}

	public void ChangeImages() //冒泡數字轉換函式 能夠數字變成圖片/
	{
		// Place digits come from % and /. For example, 1234 gives 4, 3, 2 and 1, and each one
		// passes through changeName.
		string name1 = "HUD_p1" + changeName(currentValue % 10);
		string name10 = "HUD_p1" + changeName((currentValue % 100) / 10);
		string name100 = "HUD_p1" + changeName((currentValue % 1000) / 100);
		string name1000 = "HUD_p1" + changeName(currentValue / 1000);

		_pComboNum1.spriteName = name1;
		_pComboNum1.MakePixelPerfect();

		// Higher digits are enabled only when the number reaches them, so 42 hides the hundreds
		// and thousands sprites.
		if (currentValue > 9)
		{
			_pComboNum10.enabled = true;
			_pComboNum10.spriteName = name10;
			_pComboNum10.MakePixelPerfect();
		}
		else
		{
			_pComboNum10.enabled = false;
		}

		if (currentValue > 99)
		{
			_pComboNum100.enabled = true;
			_pComboNum100.spriteName = name100;
			_pComboNum100.MakePixelPerfect();
		}
		else
		{
			_pComboNum100.enabled = false;
		}

		if (currentValue > 999)
		{
			_pComboNum1000.enabled = true;
			_pComboNum1000.spriteName = name1000;
			_pComboNum1000.MakePixelPerfect();
		}
		else
		{
			_pComboNum1000.enabled = false;
		}
	}

	public void plusCombo(int number = 1)
	{
		// Changes only the target value. The display catches up in Update, and clamping happens in
		// ShowCombo.
		_iComboValue += number;
	}

	/// <summary>
	/// 動態拿第一個值給予外部
	/// </summary>
	public int ComboActionCount
	{
		// Only the first threshold (100) decides whether a burst plays.
		get { return _ComboActionCount[0]; }
	}

	private void InitComboActionSound()
	{
		// Each setting is parsed as a JSON list of file names, one list per threshold of 100, 200,
		// 300 and 500.
		string getSoundFileName = CommonData.Instance.GetSetting("ComboSound100");
		List<string> lstSoundFile = getSoundFileName.ParseJsonToList();
		ComboActionSoundName[0] = new string[lstSoundFile.Count];
		for (int i = 0; i < lstSoundFile.Count; i++)
		{
			ComboActionSoundName[0][i] = lstSoundFile[i];
		}

		getSoundFileName = CommonData.Instance.GetSetting("ComboSound200");
		lstSoundFile = getSoundFileName.ParseJsonToList();
		ComboActionSoundName[1] = new string[lstSoundFile.Count];
		for (int i = 0; i < lstSoundFile.Count; i++)
		{
			ComboActionSoundName[1][i] = lstSoundFile[i];
		}

		getSoundFileName = CommonData.Instance.GetSetting("ComboSound300");
		lstSoundFile = getSoundFileName.ParseJsonToList();
		ComboActionSoundName[2] = new string[lstSoundFile.Count];
		for (int i = 0; i < lstSoundFile.Count; i++)
		{
			ComboActionSoundName[2][i] = lstSoundFile[i];
		}

		getSoundFileName = CommonData.Instance.GetSetting("ComboSound500");
		lstSoundFile = getSoundFileName.ParseJsonToList();
		ComboActionSoundName[3] = new string[lstSoundFile.Count];
		for (int i = 0; i < lstSoundFile.Count; i++)
		{
			ComboActionSoundName[3][i] = lstSoundFile[i].ToString();
		}
	}

	public void PreloadComboSoundFile(HashSet<string> soundData)
	{
		// Lazy load, triggered by checking only the first list.
		if (ComboActionSoundName[0] == null || ComboActionSoundName[0].Length == 0)
		{
			InitComboActionSound();
		}

		for (int i = 0, length1 = ComboActionSoundName.Length; i < length1; i++)
		{
			for (int j = 0, length2 = ComboActionSoundName[i].Length; j < length2; j++)
			{
				// Each name gets the voice folder prefix; the caller's HashSet drops duplicates.
				soundData.Add("Sound/voice/" + ComboActionSoundName[i][j]);
			}
		}
	}

	private string GetComboSoundFileName()
	{
		if (ComboActionSoundName[0] == null || ComboActionSoundName[0].Length == 0)
		{
			InitComboActionSound();
		}

		//第一個是超過100 第二個是超過200 第三個是超過300 第四個是超過500
		int iValue = GetComboValue;
		// Thresholds are checked from the highest down against the shown value. For example, 250
		// passes 200 but not 300 and picks a random name from the second list. At or below 100 the
		// method returns null.
		if (iValue > _ComboActionCount[3])
		{
			return ComboActionSoundName[3][Random.Range(0, ComboActionSoundName[3].Length)];
		}
		else if (iValue > _ComboActionCount[2])
		{
			return ComboActionSoundName[2][Random.Range(0, ComboActionSoundName[2].Length)];
		}
		else if (iValue > _ComboActionCount[1])
		{
			return ComboActionSoundName[1][Random.Range(0, ComboActionSoundName[1].Length)];
		}
		else if (iValue > _ComboActionCount[0])
		{
			return ComboActionSoundName[0][Random.Range(0, ComboActionSoundName[0].Length)];
		}

		return null;
	}

	/// <summary>
	/// 設定音效 data表 的音檔
	/// </summary>
	public void ComboAction(float inDelay = 0)
	{
		// A second call inside the five-second window is dropped.
		if (isComboActioning)
		{
			return;
		}

		isComboActioning = true;
		string comboSoundFileName = GetComboSoundFileName();
		if (comboSoundFileName != null)
		{
			Singleton<GameSoundManager>.Instance.PlaySoundVoice(comboSoundFileName, inDelay);
			// Invoke calls the method by name, which clears the flag five seconds later. When
			// there is no file, the flag clears at once.
			Invoke("resetComboAction", 5.0f);
		}
		else
		{
			resetComboAction();
		}
	}

	void resetComboAction()
	{
		isComboActioning = false;
	}

	bool isComboActioning = false;
}
