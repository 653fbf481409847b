/*
 * Keeps a list of HUDCharacter portraits and forwards per-slot calls for bars, labels, effects,
 * dead state and button color to the matching entry. Init builds the player's own team with the
 * main hero at slot 0. FriendInit appends mercenary portraits and PVPInit appends enemy portraits,
 * each starting at the current list count, so the order of these calls decides which index maps to
 * which unit. ChangePC swaps textures, formation icons and bar fills between slot 0 and another
 * slot, and ChangePCAtInit does a smaller swap between any two slots. SetPanelEnable and
 * SetGamePadAlpha switch the shared UIPanel together with the particle and mesh renderers gathered
 * in Init, and DestroyHUDCharacters empties the list and drops those renderers.
 */
using static Scene3D;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 負責角色顯示
/// </summary>
public class HUDCharacterState : MonoBehaviour
{
	/// <summary>
	/// UIPanel driven by SetPanelEnable and SetGamePadAlpha; each init method looks it up on this
	/// GameObject again if the serialized reference is null.
	/// </summary>
	[SerializeField] private UIPanel Panel;

	/// <summary>
	/// 需要消除的Particle
	/// </summary>
	private ParticleSystem[] particles;

	/// <summary>
	/// 需要消除的火焰
	/// </summary>
	private MeshRenderer[] flameEffectMeshes;

	/// <summary>
	/// 玩家換人得FunctionPointer
	/// </summary>
	public Func<int, bool> _ChangeMethod = null;

	/// <summary>
	/// 玩家頭像列表
	/// </summary>
	public List<HUDCharacter> character = new List<HUDCharacter>();

	/// <summary>
	/// 玩家Prefabs
	/// </summary>
	[SerializeField]
	private GameObject prefabs_mainPlayer;

	/// <summary>
	/// 玩家Prefabs
	/// </summary>
	[SerializeField]
	private GameObject prefabs_member;

	// 傭兵的頭像
	/// <summary>
	/// 傭兵prePath
	/// </summary>
	[SerializeField]
	private readonly string prefabs_mercenary_Path = "UILocal/Prefabs/HUD_Mercenary";

	// 各陣型的成員之icon名稱，用於換陣型時的fallback
	private string[] tvtIconName = new string[] {"", "ID_UI_p400", "ID_UI_p399", "ID_UI_p398"};

	/// <summary>
	/// 成員的起始位置
	/// </summary>
	private Vector3 memberLocalPos = Vector3.zero;

	public readonly string enterDisplayPath = "UILocal/Prefabs/PVPEnterDisplay";

	/// <summary>
	/// These accessors and the setters below index character directly, so an index outside
	/// 0..Count-1 throws ArgumentOutOfRangeException.
	/// </summary>
	public int GetPCHPAmount(int index)
	{
		return character[index].HPAmount;
	}

	public int GetPCMPAmount(int index)
	{
		return character[index].MPAmount;
	}

	public int GetPCUCAmount(int index)
	{
		return character[index].UCAmount;
	}

	public void ToggleAllFlameEffect(int index, bool yes)
	{
		character[index].ToggleAllUCFlame(yes);
	}

	public void ToggleFullEffect(int index, bool yes)
	{
		character[index].ToggleUCFullEffect(yes);
	}

	public void TogglePlusEffect(int index, bool yes)
	{
		character[index].ToggleUCPlusEffect(yes);
	}

	public void SetDead(int index, bool yes)
	{
		character[index].SetDead(yes);
	}

	/// <summary> 設定玩家進場動效 </summary>
	public void EnterDisplay(int index, bool value)
	{
		character[index].EnterDisplay(value);
	}

	/// <summary>
	/// 設定玩家是否可以換人
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public bool CanChangePC(int index)
	{
		return character[index].CanChangePC;
	}

	/// <summary>
	/// 改換玩家按鈕顏色
	/// </summary>
	/// <param name="index"></param>
	/// <param name="yes"></param>
	public void ChangePlayerButtonColor(int index, bool yes)
	{
		if (yes)
		{
			character[index].ChangeButtonColor_White();
		}
		else
		{
			character[index].ChangeButtonColor_Gray();
		}
	}

	/// <summary>
	/// 改換玩家按鈕是否可按
	/// </summary>
	/// <param name="index"></param>
	/// <param name="yes"></param>
	public void ChangePlayerButtonEnable(int index, bool yes)
	{
		character[index].SetSceneEnabling(yes);
	}

	/// <summary>
	/// 暫時取得背景圖
	/// </summary>
	/// <param name="index"></param>
	/// <returns></returns>
	public Texture GetTexture(int index)
	{
		// Returns the same foreground texture that ChangePC swaps between slots.
		return character[index].foregroundTexture.mainTexture;
	}

	/// <summary>
	/// 設置HP等HUDPanel的Active
	/// </summary>
	/// <param name="yes"></param>
	public void SetPanelEnable(bool yes)
	{
		// Particle and flame renderers are switched together with the panel. Both arrays are null
		// before Init and after DestroyHUDCharacters, and the null checks skip them in that state.
		Panel.enabled = yes;
		if (particles != null)
		{
			for (int i = 0, len = particles.Length; i < len; ++i)
			{
				// Children without a Renderer are left untouched.
				if (particles[i].GetComponent<Renderer>() != null)
				{
					particles[i].GetComponent<Renderer>().enabled = yes;
				}
			}
		}

		if (flameEffectMeshes != null)
		{
			for (int i = 0, len = flameEffectMeshes.Length; i < len; ++i)
			{
				if (flameEffectMeshes[i].GetComponent<Renderer>() != null)
				{
					flameEffectMeshes[i].GetComponent<Renderer>().enabled = yes;
				}
			}
		}
	}

	/// <summary>
	/// 因為暗黑效果會有問題，由呼叫這個要求全部關掉
	/// </summary>
	/// <param name="alpha"></param>
	public void SetGamePadAlpha(float alpha)
	{
		// Re-enables a panel that SetPanelEnable turned off, so the new alpha is visible.
		if (!Panel.enabled)
		{
			Panel.enabled = true;
		}

		Panel.alpha = alpha;
		if (particles != null)
		{
			for (int i = 0, len = particles.Length; i < len; ++i)
			{
				if (particles[i].GetComponent<Renderer>() != null)
				{
					// Renderers stay on only at exactly full alpha, so any fade such as 0.5 hides
					// every particle and flame while the panel itself draws at half opacity.
					particles[i].GetComponent<Renderer>().enabled = (alpha == 1f);
				}
			}
		}

		if (flameEffectMeshes != null)
		{
			for (int i = 0, len = flameEffectMeshes.Length; i < len; ++i)
			{
				if (flameEffectMeshes[i].GetComponent<Renderer>() != null)
				{
					flameEffectMeshes[i].GetComponent<Renderer>().enabled = (alpha == 1f);
				}
			}
		}
	}

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// 玩家狀態列初始化
	/// </summary>
	public void Init(List<IController> PlayerTeam, Func<int, bool> ChangePC)
	{
		// Placed at (-ScreenCenter.x, ScreenCenter.y), mirroring FriendInit, which uses
		// +ScreenCenter.x.
		transform.localPosition = new Vector3(-UIAutoResize.ScreenCenter.x, UIAutoResize.ScreenCenter.y);

		// 主角顯示
		GameObject gameObject = NGUITools.AddChild(this.gameObject, prefabs_mainPlayer);
		// The main hero always takes slot 0, which is the fixed slot that ChangePC swaps with.
		// Entries are appended rather than replaced, so a second Init without DestroyHUDCharacters
		// leaves the older portraits at the front.
		character.Add(gameObject.GetComponent<HUDCharacter>());

		// Teammates are scaled to 0.8 and stacked downward by 95 * BtnRate * 0.8. With BtnRate 1
		// the first member sits at y = -186.61 and the second at -262.61.
		memberLocalPos = new Vector3(52.4f, -186.61f);
		for (int i = 1; i < PlayerTeam.Count; ++i) // 主角已經一個
		{
			gameObject = NGUITools.AddChild(this.gameObject, prefabs_member);
			gameObject.transform.localPosition = memberLocalPos;
			gameObject.transform.localScale *= 0.8f;
			memberLocalPos.y -= 95f * UIAutoResize.BtnRate * 0.8f;
			character.Add(gameObject.GetComponent<HUDCharacter>());
		}

		// 玩家們
		for (int i = 0; i < PlayerTeam.Count; ++i)
		{
			// Portraits receive Panel as it stands at this point, because the null fallback
			// further down runs only after this loop. The formation type of slot i is cast to an
			// index into tvtIconName.
			character[i].Initialize(this, Panel, false);

			// 設置陣型icon
			character[i].SetTvTIcon(tvtIconName[(int)TELRIRELMainController.Instance.pFormationType[i]]);

			// 單按鈕為圖
			character[i].SetTexture(PlayerTeam[i].CharAttr.HeadTexture, -1, -1);
			// The button gets the slot's list position, the same index the setters of this class
			// use.
			character[i].SetButton(i);

			(PlayerTeam[i] as PCController).UpdateCurrentHUDStatus();
		}

		if (Panel == null)
		{
			// 右鍵好像會讓Panel被清掉
			Panel = this.gameObject.GetComponent<UIPanel>();
		}

		// FriendInit overwrites this field with its own callback, so on a shared instance the last
		// init call wins.
		_ChangeMethod = ChangePC;

		// Inactive children are included. Collection happens only when an array is empty, so
		// portraits added later by FriendInit or PVPInit are not picked up.
		if (particles == null || particles.Length == 0)
		{
			particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		if (flameEffectMeshes == null || flameEffectMeshes.Length == 0)
		{
			flameEffectMeshes = this.gameObject.GetComponentsInChildren<MeshRenderer>(true);
		}
	}

	/// <summary>
	/// 佣兵顯示
	/// </summary>
	public void FriendInit(Func<int, bool> ChangeAI)
	{
		// Mercenaries go on the right side at (+ScreenCenter.x, 0).
		transform.localPosition = new Vector3(UIAutoResize.ScreenCenter.x, 0f);

		// Scene
		if (Scene3DInstance.iCtrlManager == null)
		{
			// Returning here skips both storing ChangeAI and the Panel fallback.
			return;
		}

		List<IController> FriendTeam = Scene3DInstance.iCtrlManager.FriendTeam;

		// Only y is used: each mercenary sits 120 * BtnRate below the previous one, starting at
		// (-85, 42). With BtnRate 1 the second is at y = -78.
		Vector3 memberHaflSize = new Vector3(120.0f * UIAutoResize.BtnRate, 120.0f * UIAutoResize.BtnRate);
		Vector3 memberLocalPos;
		memberLocalPos = new Vector3(-85f, 42f);

		// 加入角色
		int index = character.Count;
		// index marks the first new slot, so buttons get absolute list positions. For example,
		// with three players already listed, the first mercenary is slot 3.
		if (FriendTeam.Count > 0)
		{
			GameObject charIcon = Scene3DInstance.loader.GetAsset(prefabs_mercenary_Path, true) as GameObject;
			// If the prefab fails to load, no portrait is added and ChangeAI is not stored.
			if (charIcon == null)
			{
				return;
			}

			for (int i = 0; i < FriendTeam.Count; ++i)
			{
				GameObject memberObj = NGUITools.AddChild(this.gameObject, charIcon);
				memberObj.transform.localPosition = memberLocalPos;
				memberLocalPos.y -= memberHaflSize.y;
				character.Add(memberObj.GetComponent<HUDCharacter>());
			}

			for (int i = 0; i < FriendTeam.Count; ++i)
			{
				// Only mercenaries pass true as the third argument, and their texture is set at
				// 145 x 145 instead of -1, -1.
				character[index + i].Initialize(this, Panel, true);

				// 單按鈕為圖
				character[index + i].SetTexture(FriendTeam[i].CharAttr.HeadTexture, 145, 145);

				character[index + i].SetButton(index + i);

				(FriendTeam[i] as PCController).UpdateCurrentHUDStatus();
			}
		}

		if (Panel == null)
		{
			// 右鍵好像會讓Panel被清掉
			Panel = gameObject.GetComponent<UIPanel>();
		}

		_ChangeMethod = ChangeAI;
	}

	/// <summary>
	/// PVP時，初始化敵方HUD
	/// 
	/// 位置 陣型設定
	/// </summary>
	public void PVPInit(bool disable = false)
	{
		// Placed 80 left of +ScreenCenter.x and 370 below +ScreenCenter.y.
		transform.localPosition = new Vector3(UIAutoResize.ScreenCenter.x - 80f, UIAutoResize.ScreenCenter.y - 370f);
		if (Scene3DInstance.iCtrlManager == null)
		{
			return;
		}

		List<IController> EnemyTeam = Scene3DInstance.iCtrlManager.EnemyTeam;

		Vector3 memberLocalPos = new Vector3();

		// Enemy slots continue after any entries already in the list.
		int index = character.Count;
		for (int i = 0; i < EnemyTeam.Count; ++i)
		{
			GameObject currentObj = NGUITools.AddChild(gameObject, prefabs_member);

			// 旋轉180度回右邊
			currentObj.transform.eulerAngles = Vector3.up * 180f;

			// Portraits are rotated 180 degrees about y and spaced 95 * BtnRate apart, without the
			// 0.8 scale used for teammates.
			currentObj.transform.localPosition = memberLocalPos;
			memberLocalPos.y -= 95f * UIAutoResize.BtnRate;

			// Box Collider關掉
			BoxCollider box = currentObj.GetComponentInChildren<BoxCollider>();
			if (box != null)
			{
				// With its collider off, an enemy portrait no longer receives NGUI clicks.
				box.enabled = false;
			}

			character.Add(currentObj.GetComponent<HUDCharacter>());
		}

		for (int i = 0; i < EnemyTeam.Count; ++i)
		{
			// Unlike the other init methods, no SetButton call is made and no change callback is
			// stored.
			character[index + i].Initialize(this, Panel, false);

			// 設置陣型icon
			character[index + i].SetTvTIcon(tvtIconName[(int)TELRIRELMainController.Instance.eFormationType[i]]);

			character[index + i].SetTexture(EnemyTeam[i].CharAttr.HeadTexture, -1, -1);

			// In PVP3 enemy portraits are still built and updated, but hidden.
			if (Scene3DInstance.GameMode(Game.BattleType.PVP3))
			{
				character[index + i].gameObject.SetActiveSafe(false);
			}

			(EnemyTeam[i] as PCController).UpdateCurrentHUDStatus();
		}

		if (Panel == null)
		{
			// 右鍵好像會讓Panel被清掉
			Panel = gameObject.GetComponent<UIPanel>();
		}

		// disable hides every entry in the list, including any that earlier Init or FriendInit
		// calls added on this instance.
		if (disable)
		{
			for (int i = 0; i < character.Count; ++i)
			{
				character[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 用Code同時清除兩種角色的HUD
	/// </summary>
	public void DestroyHUDCharacters()
	{
		// Unity's Destroy takes effect at the end of the frame. The list is cleared immediately,
		// so the next Init starts again at slot 0.
		for (int i = character.Count - 1; i >= 0; --i)
		{
			Destroy(character[i].gameObject);
		}

		character.Clear();

		// Nulling both arrays makes the next Init collect renderers again, and makes
		// SetPanelEnable skip them until then.
		particles = null;
		flameEffectMeshes = null;
	}

	/// <summary>
	/// 佣兵死亡OR離開
	/// </summary>
	/// <param name="index"></param>
	public void MercenaryOut(int index, bool stillCanReset)
	{
		Action action = null;
		character[index].SetDead(true);

		// When revival is allowed, the timer callback clears the dead flag for the captured index.
		// If the list changes before the timer fires, that index points at whatever portrait sits
		// there then.
		if (stillCanReset)
		{
			// 呼叫重生
			action = () =>
			{
				character[index].SetDead(false);
			};

			character[index].StartCDTimer(action);
		}
	}

	/// <summary>
	/// 換人
	/// </summary>
	/// <param name="index"></param>
	public void ChangePC(int index)
	{
		// In WorldBoss mode the three icon counts and textures of slot 0 and index are swapped,
		// and CheckIconState then refreshes both.
		if (Scene3DInstance.GameMode(Game.BattleType.WorldBoss))
		{
			int[] character0WorldBossIconCount = new int[3];
			int[] characterIndexWorldBossIconCount = new int[3];
			Texture[] character0WorldBossIconTexture = new Texture[3];
			Texture[] characterIndexWorldBossIconTexture = new Texture[3];

			// Each of the three entries is saved from both slots first and then cross-assigned.
			for (int i = 0; i < character0WorldBossIconCount.Length; i++)
			{
				character0WorldBossIconCount[i] = character[0].worldBossIconCount[i];
				characterIndexWorldBossIconCount[i] = character[index].worldBossIconCount[i];

				character[0].worldBossIconCount[i] = characterIndexWorldBossIconCount[i];
				character[index].worldBossIconCount[i] = character0WorldBossIconCount[i];
			}
			for (int i = 0; i < character0WorldBossIconTexture.Length; i++)
			{
				character0WorldBossIconTexture[i] = character[0].worldBossIconTexture[i];
				characterIndexWorldBossIconTexture[i] = character[index].worldBossIconTexture[i];

				character[0].worldBossIconTexture[i] = characterIndexWorldBossIconTexture[i];
				character[index].worldBossIconTexture[i] = character0WorldBossIconTexture[i];
			}
			character[0].CheckIconState();
			character[index].CheckIconState();
		}

		// 主角的換次決定好，照抄出來做就行了
		string tempIcon = character[0].tvtIcon.spriteName;
		// Formation icon sprite names are exchanged through tempIcon.
		character[0].tvtIcon.spriteName = character[index].tvtIcon.spriteName;
		character[index].tvtIcon.spriteName = tempIcon;

		// texture0 keeps slot 0's portrait before SetTexture overwrites it.
		Texture texture0 = character[0].foregroundTexture.mainTexture;
		character[0].SetTexture(character[index].foregroundTexture.mainTexture, -1, -1);
		character[index].SetTexture(texture0, -1, -1);

		// 設定CD時間
		character[index].ResetCD();
		// If either hero has the UC plus buff, the effect moves to slot 0 and is hidden on the
		// swapped-out slot. Otherwise both slots keep their current effect state.
		if (Scene3DInstance.iCtrlManager != null && ((Scene3DInstance.iCtrlManager.PlayerTeam[index] as PCController).IsUCPlusBuffEnable || (Scene3DInstance.iCtrlManager.PlayerTeam[0] as PCController).IsUCPlusBuffEnable))
		{
			character[0].ToggleUCPlusEffect(true);
			character[index].ToggleUCPlusEffect(false);
		}

		// 數值的換次決定好，照抄出來做就行了
		float tempHP = character[0].hp.fillAmount;
		float tempMP = character[0].mp.fillAmount;
		float tempUC = character[0].uc.fillAmount;

		// Only fill amounts are swapped. For example, slot 0 at 0.4 HP and slot 2 at 0.9 end with
		// slot 0 at 0.9 and slot 2 at 0.4.
		character[0].SetHP(character[index].hp.fillAmount);
		character[0].SetMP(character[index].mp.fillAmount);
		character[0].SetUC(character[index].uc.fillAmount);

		character[index].SetHP(tempHP);
		character[index].SetMP(tempMP);
		character[index].SetUC(tempUC);

		// The labels were not swapped: each portrait shows its own hero's numbers again.
		(Scene3DInstance.iCtrlManager.PlayerTeam[0] as PCController).UpdateCurrentHUDStatus();
		(Scene3DInstance.iCtrlManager.PlayerTeam[index] as PCController).UpdateCurrentHUDStatus();

		// The swapped-out hero starts its cooldown only if its bar is above zero and the mode is
		// none of the four PVP types.
		if (character[index].hp.fillAmount > 0 && !Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
		{
			character[index].StartCDTimer(null);
		}

		// In PVP and WorldBoss both dead flags are recomputed from the swapped HP fills, so a hero
		// at 0 shows as dead in whichever slot it now occupies.
		if (Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.WorldBoss))
		{
			// PVP的死亡
			// 如果一個人沒血、一個人有血、換人的時候無血的會自動起，所以移除就算了
			if (character[0].hp.fillAmount <= 0.0f)
			{
				character[0].SetDead(true);
			}
			else
			{
				character[0].SetDead(false);
			}
			if (character[index].hp.fillAmount <= 0.0f)
			{
				character[index].SetDead(true);
			}
			else
			{
				character[index].SetDead(false);
			}
		}

		// 進場效果關閉
		character[index].EnterDisplay(false);
	}

	/// <summary>
	/// Init時換人
	/// </summary>
	/// <param name="index1"></param>
	/// <param name="index2"></param>
	public void ChangePCAtInit(int index1, int index2)
	{
		// Swaps textures, UC plus effect and bar fills between any two slots, but leaves out the
		// formation icons, WorldBoss data, cooldown timer and dead flags that ChangePC also
		// handles. It does reset the CD of index2.
		Texture texture0 = character[index1].foregroundTexture.mainTexture;
		character[index1].SetTexture(character[index2].foregroundTexture.mainTexture, -1, -1);
		character[index2].SetTexture(texture0, -1, -1);

		// 設定CD時間
		character[index2].ResetCD();
		if (Scene3DInstance.iCtrlManager != null && ((Scene3DInstance.iCtrlManager.PlayerTeam[index2] as PCController).IsUCPlusBuffEnable || (Scene3DInstance.iCtrlManager.PlayerTeam[index1] as PCController).IsUCPlusBuffEnable))
		{
			character[index1].ToggleUCPlusEffect(true);
			character[index2].ToggleUCPlusEffect(false);
		}

		// 數值的換次決定好，照抄出來做就行了
		float tempHP = character[index1].hp.fillAmount;
		float tempMP = character[index1].mp.fillAmount;
		float tempUC = character[index1].uc.fillAmount;

		character[index1].SetHP(character[index2].hp.fillAmount);
		character[index1].SetMP(character[index2].mp.fillAmount);
		character[index1].SetUC(character[index2].uc.fillAmount);

		character[index2].SetHP(tempHP);
		character[index2].SetMP(tempMP);
		character[index2].SetUC(tempUC);
	}

	/// <summary>
	/// 取得index
	/// </summary>
	/// <param name="child"></param>
	/// <returns></returns>
	public int GetCharacterIndex(HUDCharacter child)
	{
		// Compares by reference and returns the first match, or -1 if the portrait is not in the
		// list.
		for (int i = 0; i < character.Count; ++i)
		{
			if (character[i] == child)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// 設置AI標籤
	/// </summary>
	/// <param name="playerIndex"></param>
	/// <param name="text"></param>
	/// <param name="colour"></param>
	public void SetAILabel(int playerIndex, string text, Color colour)
	{
		// Out-of-range indexes are ignored here, unlike in the other per-slot setters.
		if (playerIndex >= 0 && character.Count > playerIndex)
		{
			character[playerIndex].SetAILabel(text, colour);
		}
	}

	/// <summary>
	/// 玩家時間重製
	/// 
	/// 暫時搭用滿血迴歸
	/// </summary>
	/// <param name="playerIndex"></param>
	public void ResetDeadTime(int playerIndex)
	{
		character[playerIndex].ResetDeadTime();
	}

	/// <summary>
	/// The fill passed here is what ChangePC later reads back from hp.fillAmount when swapping
	/// slots.
	/// </summary>
	public void SetHPBar(int playerIndex, float fillAmount)
	{
		character[playerIndex].SetHP(fillAmount);
	}

	public void SetHPBarLabel(int playerIndex, int Amount, int maxAmount)
	{
		character[playerIndex].SetHPLabel(Amount, maxAmount);
	}

	public void SetMPBar(int playerIndex, float fillAmount)
	{
		character[playerIndex].SetMP(fillAmount);
	}

	public void SetMPBarLabel(int playerIndex, int Amount, int maxAmount)
	{
		character[playerIndex].SetMPLabel(Amount, maxAmount);
	}

	public void SetUCBar(int playerIndex, float fillAmount)
	{
		character[playerIndex].SetUC(fillAmount);
	}

	public void SetUCBarLabel(int playerIndex, int Amount, int maxAmount)
	{
		character[playerIndex].SetUCLabel(Amount, maxAmount);
	}

	/// <summary> 設定角色進場效果 </summary>
	public void InstantiateEnterDisplay(UnityEngine.Object prefab)
	{
		for (int i = character.Count - 1; i >= 1; --i) // 主角另外處理進場表現
		{
			character[i].InstantiateEnterDisplay(prefab);
		}
	}

	/// <summary>
	/// 換陣型用，刷新頭像文字用的
	/// </summary>
	public void RefreshLabelRotation()
	{
		for (int i = character.Count - 1; i >= 1; --i) // 主角另外處理進場表現
		{
			character[i].RefreshLabelRotation();
		}
	}
}
