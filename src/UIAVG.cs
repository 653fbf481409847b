/*
 * Plays a dialogue scene built from the rows of one AVG table. Init loads every row for a table ID
 * into a queue and into parallel text and voice lists, then applies the first row's layout.
 * Depending on the first row's WaitForEvent value, it then types the current line out, shows a
 * static message box, or hides the dialog. While actionplay is set, Update calls PlayTextAction
 * every play_wait_second of unscaled time. Each call to textaction2 adds one character, handling
 * bracket tags, '&' breaks and word wrap. The confirm button either hurries typing, advances to
 * the next line with its voice and portraits, or ends the scene through PlayCallBack.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class UIAVG : MonoBehaviour
{
	public enum ESide
	{
		BottomLeft = 0,
		BottomRight = 1,
	}

	/// <summary>
	/// Holds per-model portrait settings from the AVG model table: the prefab name, whether the
	/// portrait fills the screen height, and the horizontal anchor offset and mirroring for each
	/// side.
	/// </summary>
	struct AVGModelData
	{
		public string modelName;
		public int full;				
		public float leftRelativeOffset;
		public int leftReversion;
		public float rightRelativeOffset;
		public int rightReversion;

		public AVGModelData(int id)
		{
			modelName = CommonData.Instance.mAVGModelSetting.GetValue<string>(id, "Model", null);
			full = CommonData.Instance.mAVGModelSetting.GetValue<int>(id, "Full", 0);
			leftRelativeOffset = CommonData.Instance.mAVGModelSetting.GetValue<float>(id, "LeftRelativeOffset", 0.0f);
			leftReversion = CommonData.Instance.mAVGModelSetting.GetValue<int>(id, "LeftReversion", 0);
			rightRelativeOffset = CommonData.Instance.mAVGModelSetting.GetValue<float>(id, "RightRelativeOffset", 0.0f);
			rightReversion = CommonData.Instance.mAVGModelSetting.GetValue<int>(id, "RightReversion", 0);
		}
	}

	/// <summary>
	/// Holds one scene row: the localized speaker name, the model IDs for the left and right
	/// portraits (0 means none), and the side the dialog frame sits on.
	/// </summary>
	struct AVGTableData
	{
		public string name;
		public int sideL;
		public int sideR;
		public int eSide;

		public AVGTableData(int tableID, int i)
		{
			name = Localization.Get(CommonData.Instance.mAVGTable2.GetValue<string>(tableID, i, "Name", null));
			sideL = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "SideL", 0);
			sideR = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "SideR", 0);
			eSide = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "ESide", 0);
		}
	}

	public UIButton _skip_Btn;
	public UIButton _confirm_Btn;

	public UILabel _main_Name;
	public UILabel _main_Text1;
	public UILabel _main_Text2;
	public UILabel _message_Text;
	public GameObject _text_UI;
	public GameObject _message_UI;
	public GameObject _backMask;
	public GameObject _backRight;
	public GameObject _backLeft;

	public int addDepth;

	/// <summary>
	/// Caches keyed by model ID and by prefab name, so each portrait is instantiated once and
	/// afterwards only shown or hidden.
	/// </summary>
	Dictionary<int, AVGModelData> modelDatas = new Dictionary<int, AVGModelData>();
	Dictionary<string, UITexture> models = new Dictionary<string, UITexture>();
	/// <summary>
	/// 剧情文字资料
	/// </summary>
	List<string> _text_Data = new List<string>();


	/// <summary>
	/// Read only in LoadData, where the value 1 shows the back mask.
	/// </summary>
	int mask = 1;		//有遮罩
	public int _tableID;		//剧情编号
	


	/// <summary>
	/// SetPlayWaitSecond copies this into play_wait_second. The confirm button sets that to zero
	/// mid-line, so the rest of the line types one step per frame.
	/// </summary>
	public float second = 0.05f;				//每字滚动时间
	private float	play_wait_second = 0.05f;	//每次滚动后间隔
	
	private UIPanel _uipanel;
	bool firstaudio = false;
	private UIAnchor[] ua;
	public string motionname = string.Empty;
	public string facename = string.Empty;
	string text = string.Empty;
	string voicetext = string.Empty;
	/// <summary>
	/// 要执行的回呼
	/// </summary>
	/// <value>The callback.</value>
	System.Action _callback;
	
	
	bool actionState;     //文字表演状态

	bool callbackState;

	int _side;                //聊天框位置
	
	int init;
	bool actionplay = false;  //文字表演中
	bool firstvoice = false;  //启动播放语音

	/// <summary>
	/// Index into _text_Data and voicelist for the current line; it only grows until Init or Hide
	/// resets it to 0.
	/// </summary>
	int _realnumber;		   //字串位置/播放句子位置

	/// <summary>
	/// Position in the current line of the next character to read.
	/// </summary>
	int _stringnumber;
	/// <summary>
	/// Newlines inserted by word wrap make text longer than the source line, so textaction2 adds
	/// this count to the length that marks a line as finished.
	/// </summary>
	int _pluschangelinecount;  //额外换行计数
	List<string> voicelist = new List<string>();
	
	int _messagePos;           //讯息位置
	int _wait;				   //wait 标记
	
	int _type;
	float startTime;

	public int testmax = 1;
	
	private Queue<AVGTableData> queue = new Queue<AVGTableData>();

	/// <summary>
	/// Looks the panel up on every read and adds one if missing, so it never returns null.
	/// </summary>
	public UIPanel uipanel
	{
		get
		{
			_uipanel = GetComponent<UIPanel>();
			if (_uipanel == null)
			{
				_uipanel = gameObject.AddComponent<UIPanel>();
			}
			return _uipanel;
		}
	}
	
	/// <summary>
	/// Instantiates the UIAVG prefab under parent and pushes it 1000 units back on z; returns null
	/// if the child could not be created.
	/// </summary>
	public static UIAVG GetLive2D(GameObject parent)
	{
		UIAVG result = null;
		GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/UIAVG", typeof(GameObject)) as GameObject);
		if (go != null)
		{
			go.transform.localPosition -= new Vector3(0, 0, 1000.0f);
			result = go.GetComponent<UIAVG>();
		}
		return result;
	}

	/// <summary>
	/// Resets the typing state, then runs the callback. callbackState is set true before the call.
	/// If the callback starts a new scene through Init, Init ends by setting callbackState false,
	/// so the new callback survives. Otherwise the callback is cleared and runs only once.
	/// </summary>
	void PlayCallBack()
	{
		callbackState = true;

		_stringnumber = 0;
		text = string.Empty;
		_pluschangelinecount = 0;
		actionState = false;
		actionplay = false;
		if (_callback != null)
		{
			_callback();

			if (callbackState)
			{
				_callback = null;
			}
		}
	}

	/// <summary>
	/// Returns false, so SetPlayWaitSecond uses second unchanged and textaction2 leaves its loop
	/// after one character.
	/// </summary>
	bool _IsPlayBySpace()
	{
		return false;
	}

	void SetPlayWaitSecond()
	{
		if (_IsPlayBySpace())
		{
			play_wait_second = second * 5;
		}
		else
		{
			play_wait_second = second;
		}
	}

	/// <summary>
	/// Adds the next character of the current line to text and shows it, returning true. When text
	/// already reaches the source length plus inserted newlines, it instead advances _realnumber,
	/// clears the typed text and clears actionplay, returning false. Typing then stops until the
	/// confirm button restarts it.
	/// </summary>
	bool textaction2()
	{
		string color = string.Empty;
		int IndexSeven = 0;


		string textdata = _text_Data[_realnumber];
		// IndexSeven is a fresh local here, so it contributes 0.
		if (text.Length >= textdata.Length + IndexSeven + _pluschangelinecount)
		{
			// This holds whenever the line could be read above, so _realnumber always advances.
			if (_text_Data.Count > _realnumber)
			{
				_realnumber++;
			}

			SetPlayWaitSecond();

			_stringnumber = 0;
			_pluschangelinecount = 0;
			Debug.LogWarning("waittextaction:" + System.Convert.ToString(text.Length) + ("max:" + System.Convert.ToString(textdata.Length + IndexSeven + _pluschangelinecount)));
			text = string.Empty;
			actionState = false;
			actionplay = false;
			return false;
		}
		
		if (_stringnumber == 0)
		{
			// On a line's first character, the font is scaled from the whole line so it fits;
			// textFontSize is the default size captured in Init.
			_main_Text2.fontSize = (int)(_main_Text2.CalculateScale(textdata) * textFontSize);
		}

		while (true)
		{
			// A '[' starts a tag: every character through the next ']' is gathered into color and
			// appended as one piece, so the tag never appears half typed. The inner loop needs a
			// closing ']' later in the line.
			if (textdata[_stringnumber] == '[')
			{
				while (true)
				{
					color = color + textdata[_stringnumber];
					IndexSeven++;
					if (textdata[_stringnumber] == ']')
					{
						break;
					}
					_stringnumber++;
				}
			}
			
			// An '&' in the table text becomes a newline.
			if (textdata[_stringnumber] == '&')
			{
				text = text + "\n";
			}
			else if (color != string.Empty)
			{
				text = text + color;
				IndexSeven = 0;
				color = string.Empty;
			}
			else
			{
				text = text + textdata[_stringnumber];
			}

			// At a space, the printed size is measured with and without the following word, taken
			// up to the next space or the line's last character. If the height would change, a
			// newline is inserted now, so the word starts on the next line instead of jumping
			// there while being typed.
			if (textdata[_stringnumber] == ' ')
			{
				int n = textdata.IndexOf(' ', _stringnumber + 1);
				if (n == -1) { n = textdata.Length - 1; }
				if (n != _stringnumber)
				{
					_main_Text2.UpdateNGUIText();
					Vector2 size1 = NGUIText.CalculatePrintedSize(text);
					Vector2 size2 = NGUIText.CalculatePrintedSize(text + textdata.Substring(_stringnumber + 1, n - (_stringnumber + 1)));
					if (size1.y != size2.y)
					{
						text = text + "\n";
						_pluschangelinecount++;
					}
				}
			}

			if (_IsPlayBySpace())
			{
				if (textdata[_stringnumber] == ' ')
				{
					break;
				}
				else if (_stringnumber >= textdata.Length - 1)
				{
					break;
				}
				else
				{
					_stringnumber++;
				}
			}
			else
			{
				break;
			}
		}
		// PrintText ignores its char and count arguments; only text reaches the label.
		PrintText(text, textdata[_stringnumber], IndexSeven);

		_stringnumber++;

		return true;
	}
	
	void textaction()
	{
		textaction2();
	}

	private void PrintText(string text, char a, int c)
	{
		_main_Text2.text = text;
	}

	/// <summary>
	/// Before any Init, init is 0 and avgstart is false, so the method returns at once. Right after
	/// Init, init steps from 1 to 2 to 3 over two frames, skipping the collider logic. After that,
	/// the text box collider is disabled while the public collider field is nonzero and enabled
	/// otherwise. The typing timer below runs in every branch that does not return.
	/// </summary>
	void Update()
	{
		if (init == 2)
		{
			init = 3;
		}
		else if (init == 1)
		{
			init++;
		}
		else if (avgstart)
		{
			if (collider != 0)
			{
				BoxCollider _collider = _text_UI.GetComponentInChildren<BoxCollider>();
				if (_collider != null)
				{
					_collider.enabled = false;
				}
			}
			else
			{
				BoxCollider _collider = _text_UI.GetComponentInChildren<BoxCollider>();
				if (_collider != null)
				{
					_collider.enabled = true;
				}
			}
		}
		else
		{
			return;
		}
		if (actionplay)
		{
			// Uses unscaled time, so typing keeps going when Time.timeScale is zero.
			startTime += Time.unscaledDeltaTime;
			if (startTime >= play_wait_second)
			{
				startTime = 0.0f;
				PlayTextAction();
			}
		}
	}


	/// <summary>
	/// Starts the first voice clip once per Init, using the table's Soundframe delay. It then runs
	/// up to testmax typing steps this tick, stopping early when a line finishes; Init sets testmax
	/// to 2 for en-US.
	/// </summary>
	void PlayTextAction()
	{
		if (voicelist.Count != 0 && !firstvoice)
		{
			voice_sound = GameSoundManager.Instance.PlaySoundVoice(voicelist[0], voicedelay);
			voicetext = voicelist[_realnumber];
			firstvoice = true;
		}
		actionState = true;
		for (int i = 0; i < testmax; ++i)
		{
			if (!textaction2())
			{
				break;
			}
		}
	}

	public int collider;
	public bool avgstart;

	AudioObject voice_sound;
	float voicedelay;
	/// <summary>
	/// Resets all typing and voice state, and removes a leftover TweenAlpha while restoring full
	/// panel alpha. It then loads the table and applies the first row. A nonzero D sets the panel
	/// depth to D + 296; type 0 makes OnDestroy also run the callback. A table with no text shows
	/// an alert, runs the callback and destroys this object.
	/// </summary>
	public void Init(int tableID, System.Action callback = null, int D = 0, int type = 0)
	{
		if (Localization.language == "en-US")
		{
			testmax = 2;
		}
		_main_Text2.fontSize = 28;
		_callback = null;
		_text_Data.Clear();
		voicelist.Clear();
		_realnumber = 0;
		_stringnumber = 0;
		text = string.Empty;
		_pluschangelinecount = 0;
		actionState = false;
		_type = type;

		voicetext = string.Empty;
		firstvoice = false;
		actionplay = false;
		textFontSize = _main_Text2.defaultFontSize;
		TweenAlpha ta = GetComponent<TweenAlpha>();
		if (ta != null)
		{
			ta.onFinished.Clear();
			ta.enabled = false;
			UIPanel panel = GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.alpha = 1;
			}
			GameObjectExtensions.SetActiveSafe(gameObject, true);
			Destroy(ta);
		}
		if(D != 0)
			SetDepth(D + 296);
		GameObjectExtensions.SetActiveSafe(_text_UI, false);
		GameObjectExtensions.SetActiveSafe(_message_UI, false);
		GameObjectExtensions.SetActiveSafe(_backMask, false);
		GameObjectExtensions.SetActiveSafe(_skip_Btn.gameObject, false);
		if (callback != null)
		{
			_callback = callback;
		}
		LoadData(tableID);
		SetPlayWaitSecond();
		int height = Singleton<CUIManager>.Instance.GetScreenHeight();
		GameObjectExtensions.SetActiveSafe(_backRight, false);
		GameObjectExtensions.SetActiveSafe(_backLeft, false);

		// The first row is dequeued here; the confirm button dequeues each later row as its line
		// starts, keeping the queue in step with _realnumber.
		if (queue.Count > 0)
		{
			AVGTableData data = queue.Dequeue();
			Setting(ref data);
		}

		// Applied after Setting, so Message values 1 and 2 override the text box height with y -87
		// or y 230.
		if (_messagePos == 1)
		{
			_text_UI.transform.localPosition = new Vector3(
				_text_UI.transform.localPosition.x,
				-87.0f,
				0.0f);
		}
		else if (_messagePos == 2)
		{
			_text_UI.transform.localPosition = new Vector3(
				_text_UI.transform.localPosition.x,
				230f,
				0.0f);
		}

		if (_text_Data.Count == 0)
		{
			Singleton<CUIManager>.Instance.ShowAlertMessage("No Text");
			PlayCallBack();
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		if (_skip_Btn != null)
		{
			_skip_Btn.onClick.Clear();
			_skip_Btn.onClick.Add(new EventDelegate(() =>
			                                        {
				if (voicetext != string.Empty)
				{
					GameSoundManager.Instance.StopSound(voicetext, "Sound/voice/", 0);
				}
				PlayCallBack();
			}));
		}
		_confirm_Btn.onClick.Clear();
		GameObjectExtensions.SetActiveSafe(_backMask, true);
		// WaitForEvent 0 means typing mode. The confirm handler covers three cases. Past the last
		// line, it stops the voice and ends the scene. While a line is typing, it sets
		// play_wait_second to 0. Between lines, it switches voice, applies the next row and
		// resumes typing.
		if (_wait == 0)
		{
			GameObjectExtensions.SetActiveSafe(_text_UI, true);
			GameObjectExtensions.SetActiveSafe(_skip_Btn.gameObject, true);
			_confirm_Btn.collider.enabled = true;
			_main_Text2.text = _text_Data[_realnumber];
			_confirm_Btn.onClick.Add(new EventDelegate(() =>
			                                           {
				if (_text_Data.Count <= _realnumber)
				{
					if (voicetext != string.Empty)
					{
						GameSoundManager.Instance.StopSound(voicetext, "Sound/voice/", 0);
					}
					PlayCallBack();
				}
				else
				{
					if (actionState)
					{
						play_wait_second = 0.0f;
					}
					else
					{
						GameObjectExtensions.SetActiveSafe(gameObject, true);
						if (voicelist.Count > _realnumber)
						{
							if (voicetext != string.Empty)
							{
								GameSoundManager.Instance.StopSound(voicetext, "Sound/voice/", 0);
							}
							voicetext = voicelist[_realnumber];
							voice_sound = GameSoundManager.Instance.PlaySoundVoice(voicelist[_realnumber], voicedelay);
						}
						if (queue.Count > 0)
						{
							AVGTableData data = queue.Dequeue();
							Setting(ref data);
						}
						actionplay = true;
					}
				}
			}));
			// The label is cleared so the first line types in from empty.
			_main_Text2.text = string.Empty;
			SetMessageText(string.Empty);
			actionplay = true;
		}
		else if (_wait == 1)
		{
			// WaitForEvent 1 shows the line at once in the message box, placed by MessageSide at x
			// -210, 0 or 210 for 1, 2 or 3. Confirm is disabled, and the callback runs at the end
			// of Init.
			switch (_side)
			{
				case 1: _message_UI.transform.localPosition = new Vector3(-210, _text_UI.transform.localPosition.y, 0); break;
				case 2: _message_UI.transform.localPosition = new Vector3(0, _text_UI.transform.localPosition.y, 0); break;
				case 3: _message_UI.transform.localPosition = new Vector3(210, _text_UI.transform.localPosition.y, 0); break;
				default: break;
			}
			_confirm_Btn.collider.enabled = false;
			GameObjectExtensions.SetActiveSafe(_backMask, false);
			GameObjectExtensions.SetActiveSafe(_message_UI, true);
			SetMessageText(_text_Data[_realnumber]);
		}
		else
		{
			// Any other WaitForEvent value hides the mask, the text box, the message box and the
			// skip button.
			GameObjectExtensions.SetActiveSafe(_backMask, false);
			GameObjectExtensions.SetActiveSafe(_text_UI, false);
			GameObjectExtensions.SetActiveSafe(_message_UI, false);
			GameObjectExtensions.SetActiveSafe(_skip_Btn.gameObject, false);
		}
		// Starts Update's two-frame count.
		init = 1;
		Show();

		if (!gameObject.activeSelf)
		{
			GameObjectExtensions.SetActiveSafe(gameObject, true);
		}
		
		if (_wait == 1)
		{
			PlayCallBack();
		}
		// avgstart lets Update run. callbackState false tells PlayCallBack to keep this callback
		// if this Init was called from inside the previous one.
		avgstart = true;
		callbackState = false;
	}
	
	IEnumerator SoundControl()
	{
		yield return new WaitForSeconds(voicedelay);
	}
	
	/// <summary>
	/// Fills the queue, voicelist and _text_Data row by row, so all three have the same length.
	/// Message, WaitForEvent, MessageSide and Soundframe are read only from the first row and apply
	/// to the whole scene.
	/// </summary>
	void LoadData(int tableID)
	{
		queue.Clear();
		_tableID = tableID;
		bool first = false;
		for (int i = 0, iMax = CommonData.Instance.mAVGTable2.GetIDCount(tableID); i < iMax; ++i)
		{
			queue.Enqueue(new AVGTableData(tableID, i));
			if (!first)
			{
				_messagePos = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "Message", 0);
				_wait = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "WaitForEvent", 0);
				_side = CommonData.Instance.mAVGTable2.GetValue<int>(tableID, i, "MessageSide", 0);
				voicedelay = CommonData.Instance.mAVGTable2.GetValue<float>(tableID, i, "Soundframe", 0.0f);
				if(mask == 1)
					GameObjectExtensions.SetActiveSafe(_backMask, true);
				else
					GameObjectExtensions.SetActiveSafe(_backMask, false);
				first = true;
			}
			voicelist.Add(CommonData.Instance.mAVGTable2.GetValue<string>(tableID, i, "Live2DSound", null));
			_text_Data.Add(Localization.Get(CommonData.Instance.mAVGTable2.GetValue<string>(tableID, i, "Talk", null)));
		}
	}


	public void SetPosition(float x = 0, float y = 0, float z = 0)
	{
	}
	

	/// <summary>
	/// Adds a UIPanel first if none exists, then sets its depth.
	/// </summary>
	public void SetDepth(int d)
	{		
		_uipanel = GetComponent<UIPanel>();
		if (_uipanel == null)
		{
			_uipanel = gameObject.AddComponent<UIPanel>();			
			_uipanel.depth = d;
		}
		else
		{
			_uipanel.depth = d;			
		}
	}
	
	/// <summary>
	/// Resets the line index and text and deactivates the object without running the callback.
	/// </summary>
	public void Hide()
	{
		_realnumber = 0;
		_text_Data.Clear();
		GameObjectExtensions.SetActiveSafe(gameObject, false);
	}
	
	public void Show()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = 1;
		}
		GameObjectExtensions.SetActiveSafe(gameObject, true);
	}

	/// <summary>
	/// For type 0, a scene destroyed before finishing still runs its callback. A callback that
	/// already ran normally was cleared, so it is not run again.
	/// </summary>
	public void OnDestroy()
	{
		if (_type == 0)
		{
			PlayCallBack();
		}
	}

	public void UseDestroy()
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}

	public void OnClose()
	{
		GameObjectExtensions.SetActiveSafe(gameObject, false);
	}

	/// <summary>
	/// Reads a model's settings once per ID and caches them.
	/// </summary>
	AVGModelData GetAVGModelData(int modelID)
	{
		AVGModelData data;
		if(!modelDatas.TryGetValue(modelID, out data))
		{
			data = new AVGModelData(modelID);
			modelDatas.Add(modelID, data);
		}
		return data;
	}

	/// <summary>
	/// Instantiates a portrait prefab once per name, parents it here with a reset transform, and
	/// caches it. If the prefab is missing it logs an error and returns null, and the caller skips
	/// that side.
	/// </summary>
	UITexture GetModel(string modelName)
	{
		UITexture model;
		if(!models.TryGetValue(modelName, out model))
		{
			UnityEngine.Object obj = Resources.Load("UILocal/Prefabs/AVG/" + modelName);
			if(obj == null)
			{
				DebugFight.LogError("UILocal/Prefabs/AVG/" + modelName + " is not exist .");
				return null;
			}
			GameObject modelGo = GameObject.Instantiate(obj) as GameObject;
			model = modelGo.GetComponent<UITexture>();
			model.transform.parent = this.transform;
			model.transform.localPosition = Vector3.zero;
			model.transform.localRotation = Quaternion.identity;
			model.transform.localScale = Vector3.one;
			models.Add(modelName, model);
		}
		return model;
	}

	/// <summary>
	/// ID 0 leaves that side empty. A full value of 0 keeps the texture's native size; anything
	/// else stretches it to screen height. A nonzero reversion mirrors the portrait by rotating it
	/// 180 degrees about y.
	/// </summary>
	void Show(int modelID, ESide eSide)
	{
		if(modelID == 0)
			return;
		AVGModelData data         = GetAVGModelData(modelID);
		UITexture    model        = GetModel(data.modelName);
        if (model == null)
        {
            return;
        }
		UIAnchor     modelAnchor  = model.GetComponent<UIAnchor>();
		if(modelAnchor == null)
		{
			modelAnchor = model.gameObject.AddComponent<UIAnchor>();
		}
		if(data.full == 0)
		{
			model.MakePixelPerfect();
		}
		else
		{
			model.height = Singleton<CUIManager>.Instance.GetScreenHeight();
		}
		switch(eSide)
		{
		case ESide.BottomLeft:
			model.pivot = UIWidget.Pivot.Bottom;
			modelAnchor.side = UIAnchor.Side.BottomLeft;
			modelAnchor.relativeOffset = new Vector2(data.leftRelativeOffset, 0.0f);
			if(data.leftReversion == 0)
			{
				model.transform.rotation = Quaternion.identity;
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(0, 180, 0);
			}
			break;
		case ESide.BottomRight:
			model.pivot = UIWidget.Pivot.Bottom;
			modelAnchor.side = UIAnchor.Side.BottomRight;
			modelAnchor.relativeOffset = new Vector2(data.rightRelativeOffset, 0.0f);
			if(data.rightReversion == 0)
			{
				model.transform.rotation = Quaternion.identity;
			}
			else
			{
				model.transform.rotation = Quaternion.Euler(0, 180, 0);
			}
			break;
		}
		modelAnchor.enabled = true;
		GameObjectExtensions.SetActiveSafe(model.gameObject, true);
	}

	/// <summary>
	/// Hides every cached portrait, then shows the row's left and right models, so characters
	/// absent from the row disappear. eSide 0 moves the text box to x 165 with the left back frame,
	/// and 1 to x -165 with the right one. Other values leave both unchanged.
	/// </summary>
	void Setting(ref AVGTableData data)
	{
		_main_Name.text = data.name;

		foreach(UITexture model in models.Values)
		{
			GameObjectExtensions.SetActiveSafe(model.gameObject, false);
		}
		Show(data.sideL, ESide.BottomLeft);
		Show(data.sideR, ESide.BottomRight);
		switch((ESide)data.eSide)
		{
		case ESide.BottomLeft:
			_text_UI.transform.localPosition = new Vector3(165f, -87f, 0f);
			GameObjectExtensions.SetActiveSafe(_backLeft, true);
			GameObjectExtensions.SetActiveSafe(_backRight, false);
			break;
		case ESide.BottomRight:
			_text_UI.transform.localPosition = new Vector3(-165f, -87f, 0f);
			GameObjectExtensions.SetActiveSafe(_backLeft, false);
			GameObjectExtensions.SetActiveSafe(_backRight, true);
			break;
		}
	}

	/// <summary>
	/// True if any cached portrait is active in the hierarchy.
	/// </summary>
	public bool ModleActive
	{
		get
		{
			foreach(UITexture model in models.Values)
			{
				if(model.gameObject.activeInHierarchy)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// The background is at least 563 wide, or the text width plus 50 on each side, capped at
	/// screen width; for example, text 600 wide gives 700. Its height is the text height plus 52.
	/// Nothing is resized if the label's parent has no UISprite.
	/// </summary>
	void SetMessageText(string text)
	{
		int miniWidth = 563;
		_message_Text.text = text;
		UISprite background = _message_Text.transform.parent.GetComponent<UISprite>();
		if(background != null)
		{
			if(miniWidth < _message_Text.width + 50 * 2)
			{
				miniWidth = _message_Text.width + 50 * 2;
			}
			if(miniWidth > Singleton<CUIManager>.Instance.GetScreenWidth())
			{
				miniWidth = Singleton<CUIManager>.Instance.GetScreenWidth();
			}
			background.width = miniWidth;
			background.height = _message_Text.height + 52;
		}
	}
	
	float textFontSize;
	int c;
}
