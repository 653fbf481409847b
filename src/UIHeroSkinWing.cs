/*
 * Drives one wing-skin entry in a hero's skin list. SettingUI stores the hero, wing type, price,
 * VIP limit and three callbacks, then lays out overlays through SetState and wires the main button
 * through SetButton for a numeric state. A click either selects the entry locally, equips or
 * unequips it through Set_Wing, or, for an unbought wing already selected, asks for confirmation
 * and calls Buy_Wings. On success both server calls update the player's Hero and run _setactive,
 * _cancelselect and _callback so the owning list can refresh. _active marks the selected entry and
 * is read by both SetState and the click handler.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WebService;
using MiniJSON;

public class UIHeroSkinWing : MonoBehaviour
{
	public UIButton _main_Btn;
	public UITexture wing_Icon;
	public UILabel _wing_name1;
	public UILabel _wing_name2;
	public UILabel _wing_cost;
	public UILabel _limit_Text;
	public UILabel _not_Buy_Cost;
	public GameObject _not_Buy_UI;
	public GameObject _Had_Buy_UI;
	public GameObject _Choice_UI;
	public GameObject _Limit_UI;
	public GameObject _now_Use_UI;
	public GameObject _not_Buy1;
	public GameObject _not_Buy2;
	public TweenAlpha ta1;
	public TweenAlpha ta2;

	/// <summary>
	/// Flags that flip on each finish of ta1 and ta2, making each tween's finish handler alternate
	/// between its two branches.
	/// </summary>
	private bool tab1 = false;
	private bool tab2 = false;

	private string _name = string.Empty;
	private int _heroID;
	private int _type;
	private int _cost;
	private int _limitvip;
	private int _number;
	private System.Action _callback;
	private System.Action _cancelselect;
	private System.Action<int> _setactive;
	public bool _active;

	private CUIWindow _window;

	/// <summary>
	/// h is the hero ID, state picks the layout (1 worn, 2 owned, 3 not bought, 4 to 6 other
	/// layouts), type is the wing ID sent to the server, cost the gem price, vip the VIP level
	/// needed to buy, and a the initial selection. _active must be set before SetState and
	/// SetButton run, since both read it.
	/// </summary>
	public void SettingUI(int h, int state, System.Action callback, int type, CUIWindow c, int cost, string name, int vip, bool a, System.Action<int> setactive, System.Action cancel)
	{
		// Starts with the second not-bought element shown; the first click in state 3 swaps these
		// two.
		_not_Buy1.SetActiveSafe(false);
		_not_Buy2.SetActiveSafe(true);

		_window = c;
		_heroID = h;
		_type = type;
		_cost = cost;
		_name = name;
		_active = a;
		_limitvip = vip;
		_callback = callback;
		_setactive = setactive;
		_cancelselect = cancel;

		SetState(state);
		SetButton(state);

		_wing_name1.text = Localization.Get(name);
		_wing_name2.text = Localization.Get(name);
		_wing_cost.text = "[00ffff]x" + Convert.ToString(cost);
		_not_Buy_Cost.text = "[00ffff]x" + Convert.ToString(cost);

		// Each ta1 finish alternates: with tab1 false it replays ta1 as a 1 to 0 fade after a
		// one-second delay, otherwise it starts ta2 fading from 0 to 1. The ta2 handler mirrors
		// this with tab2, so the two tweens keep triggering each other.
		ta1.AddOnFinished(new EventDelegate(() => {
			if(tab1 == false)
			{
				ta1.from = 1f;
				ta1.to = 0f;
				ta1.delay = 1f;
				ta1.ResetToBeginning();
				ta1.enabled = true;

				tab1 = !tab1;
			}
			else
			{
				ta2.from = 0f;
				ta2.to = 1f;
				ta2.delay = 0f;
				ta2.ResetToBeginning();
				ta2.enabled = true;

				tab1 = !tab1;
			}
		}));

		ta2.AddOnFinished(new EventDelegate(() => {
			if(tab2 == false)
			{
				ta1.from = 0f;
				ta1.to = 1f;
				ta1.delay = 0f;
				ta1.ResetToBeginning();
				ta1.enabled = true;

				tab2 = !tab2;
			}
			else
			{
				ta2.from = 1f;
				ta2.to = 0f;
				ta2.delay = 1f;
				ta2.ResetToBeginning();
				ta2.enabled = true;

				tab2 = !tab2;
			}
		}));
	}

	/// <summary>
	/// Resets the selection marks and the not-bought elements to what SettingUI sets at its start.
	/// </summary>
	public void CancelSelect()
	{
		_Choice_UI.SetActiveSafe(false);
		_now_Use_UI.SetActiveSafe(false);
		_active = false;

		_not_Buy1.SetActiveSafe(false);
		_not_Buy2.SetActiveSafe(true);
	}

	void Buy_Wings()
	{
		// Compares the player's gems with the price before any request; with too few gems the
		// no-gem dialog opens and nothing is sent.
		if(Singleton<MainPlayer>.Instance.Gem < System.Convert.ToUInt32(_cost))
		{
			Singleton<CUIManager>.Instance.ShowNoGemDialog(_window);
			return;
		}

		Dictionary<string, object> sendData = new Dictionary<string, object>();
		sendData["type"] = _type;
		sendData["HeroID"] = _heroID;

		CUIWebService.RequestWithConnectUI("hero/buyherowings", Json.Serialize(sendData), true, true, result =>{
			Dictionary<string, object> root = result.jsonValue.GetMap();

			// On error_id 0 the wing is recorded as owned (without duplicates) and made current,
			// and the selection callbacks run. Power and power-related quest records are then
			// refreshed, ChangeGem is called with the price, and the global UI refresh runs if it
			// is set.
			if(Convert.ToInt32(root["error_id"]) == 0)
			{
				Hero temp = Singleton<MainPlayer>.Instance.GetHeroByID(_heroID);
				if(temp.m_iWing.Contains(_type) == false)
				{
					temp.m_iWing.Add(_type);
				}
				temp.m_iNowWing = _type;

				_setactive(_type);
				_cancelselect();

				temp.RefreshPower();
				Singleton<MainPlayer>.Instance.QuestAddRecord((int)QuestType.LevelUp, (int)temp.m_iHeroID, (int)temp.Power);
				Singleton<MainPlayer>.Instance.questrecord.CheckHeroPower((int)temp.Power);

				Singleton<MainPlayer>.Instance.ChangeGem(0, System.Convert.ToUInt32(_cost));

				_callback();

				if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
				{
					Singleton<MainPlayer>.Instance.fnUpdateUI();
				}
			}
			else if(Convert.ToInt32(root["error_id"]) == 500000)
			{
				Hero temp = Singleton<MainPlayer>.Instance.GetHeroByID(_heroID);

				if(temp.m_iWing.Contains(_type) == false)
				{
					temp.m_iWing.Add(_type);
				}

				temp.RefreshPower();
				Singleton<MainPlayer>.Instance.QuestAddRecord((int)QuestType.LevelUp, (int)temp.m_iHeroID, (int)temp.Power);
				Singleton<MainPlayer>.Instance.questrecord.CheckHeroPower((int)temp.Power);

				_callback();
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowNoGemDialog(_window);
			}
		});
	}

	/// <summary>
	/// Asks the server to equip wing type for this hero, or with type 0 to take the wing off.
	/// </summary>
	void Set_Wing(int type)
	{
		Dictionary<string, object> sendData = new Dictionary<string, object>();
		sendData["type"] = type;
		sendData["HeroID"] = _heroID;

		CUIWebService.RequestWithConnectUI("hero/setherowings", Json.Serialize(sendData), true, true, result =>{
			Dictionary<string, object> root = result.jsonValue.GetMap();

			if(Convert.ToString(root["State"]) == "OK")
			{
				Hero temp = Singleton<MainPlayer>.Instance.GetHeroByID(_heroID);

				// The wing becomes current only if the hero already owns it; m_iWing entries go
				// through Convert.ToInt32 before comparing.
				for(int i = 0; i < temp.m_iWing.Count; ++i)
				{
					if(System.Convert.ToInt32(temp.m_iWing[i]) == type)
					{
						temp.m_iNowWing = type;
						_setactive(type);
						_cancelselect();
						_callback();
						break;
					}
				}

				// Type 0 is never an owned entry, so unequipping is handled here separately.
				if(type == 0)
				{
					temp.m_iNowWing = 0;
					_setactive(type);
					_cancelselect();
					_callback();
				}

				// For a nonzero type this runs whether or not the loop found it, and after the
				// callbacks above, marking this entry as selected and in use.
				if(type != 0)
				{
					_now_Use_UI.SetActiveSafe(true);
					_Choice_UI.SetActiveSafe(true);
					_active = true;
				}
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
			}
		});
	}

	void SetButton(int state)
	{
		// Clearing first keeps repeated SettingUI calls from stacking click handlers.
		_main_Btn.onClick.Clear();

		_main_Btn.onClick.Add(new EventDelegate(()=>{
			// state is captured here, so clicks keep following the state from the last SettingUI
			// call even after a buy or an equip.
			switch(state)
			{
			// States 1 and 2 behave the same: a click on the selected entry clears the selection
			// and unequips (type 0); otherwise it equips this wing.
			case 1:
                //当前穿戴状态
				if(_active == true)
				{
					_setactive(0);
					_cancelselect();
					_Choice_UI.SetActiveSafe(false);
					_active = false;

					Set_Wing(0);
				}
				else
				{
					Set_Wing(_type);
				}
				break;
			case 2:
                //当前状态为已拥有翅膀样式的状态
				if(_active == true)
				{
					_setactive(0);
					_cancelselect();
					_Choice_UI.SetActiveSafe(false);
					_active = false;

					Set_Wing(0);
				}
				else
				{
					Set_Wing(_type);
				}
				break;
			case 3:
				// A not-bought wing takes two clicks. The first selects it and swaps the
				// not-bought elements; the second opens the purchase dialog with %cost and %wing
				// filled in, but only if the player's VIP level reaches _limitvip. Below that
				// level the second click does nothing.
				if(_active == true)
				{
					if(Singleton<MainPlayer>.Instance.VIP >= _limitvip)
					{
						Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("UI20635"), Localization.Get("UI20678"), 
						                                  string.Empty, Localization.Get("UI190007").Replace("%cost", Convert.ToString(_cost)).Replace("%wing", Localization.Get(_name)),
						                                  new EventDelegate(()=>{
							Buy_Wings();
						}), null, null);
					}
				}
				else
				{
					_setactive(_type);
					_cancelselect();

					_Choice_UI.SetActiveSafe(true);
					_active = true;
					
					_not_Buy1.SetActiveSafe(true);
					_not_Buy2.SetActiveSafe(false);
				}
				break;
			}
		}));
	}

	void SetState(int state)
	{
		// Every overlay is hidden and the normal shader restored first, so each state only turns
		// on what it needs.
		Shader shader = Shader.Find ("Unlit/Transparent Colored");
		wing_Icon.shader = shader;
		
		_not_Buy_UI.SetActiveSafe(false);
		_Had_Buy_UI.SetActiveSafe(false);
		_Choice_UI.SetActiveSafe(false);
		_Limit_UI.SetActiveSafe(false);
		_now_Use_UI.SetActiveSafe(false);

		_main_Btn.collider.enabled = true;
		switch(state)
		{
		case 1:
			_Choice_UI.SetActiveSafe(true);
			_now_Use_UI.SetActiveSafe(true);
			_Had_Buy_UI.SetActiveSafe(true);
			break;
		case 2:
			_Had_Buy_UI.SetActiveSafe(true);
			if(_active == true)
			{
				_Choice_UI.SetActiveSafe(true);
				_now_Use_UI.SetActiveSafe(true);
			}
			break;
		case 3:
			// A not-bought wing shows a gray icon, plus either the VIP limit text with %vip
			// replaced by _limitvip or the buy overlay.
			shader = Shader.Find ("Unlit/Transparent Colored (Gray)");
			wing_Icon.shader = shader;

			if(Singleton<MainPlayer>.Instance.VIP < _limitvip)
			{
				_Limit_UI.SetActiveSafe(true);
				_limit_Text.text = Localization.Get("UI190001").Replace("%vip", Convert.ToString(_limitvip));
			}
			else
			{
				_not_Buy_UI.SetActiveSafe(true);
			}
			if(_active == true)
			{
				_Choice_UI.SetActiveSafe(true);
			}
			break;
		// State 4 leaves every overlay hidden.
		case 4:
			break;
		case 5:
			_now_Use_UI.SetActiveSafe(true);
			_Had_Buy_UI.SetActiveSafe(true);
			break;
		case 6:
			_not_Buy_UI.SetActiveSafe(true);
			_Choice_UI.SetActiveSafe(true);
			break;
		}
	}
}
