/*
 * Animates the money and item counters on the HUD. ShowPickSFX flies a pooled effect from a
 * picked-up TreasureObject to the money or item board. On arrival GetReward either starts the
 * money count-up or steps the item count. Init sizes qualityLable and currQualityCount from
 * qualityLevel and must run before any counting method. Slot 0 holds money and slot 1 holds items.
 * While canUpdateMoneyLabel is set, Update moves the money label toward
 * DropDataManager.moneyCount.
 */
using UnityEngine;

/// <summary>
/// 玩家移動過程中的得獎系統
/// 
/// (列出宣告要做的功能,以讓Scene3d掌握)
/// </summary>
public class HUDPlayerRewards : MonoBehaviour
{
	public GameObject PickSFXFolder;

	public GameObject ItemPoint;

	public GameObject MoneyPoint;

	public GameObject[] qualityLevel;

	public GameObject TargetPosition;
	
	public GameObject Board;
	
	public GameObject SFXGetCardPoint;

	private string pickMoneySFX = "sfx_drop_money";
	#region new
	
	//秀出訊息使用的Prefab
	public GameObject		pHUDMissionMessage;
	
	/// <summary>
	/// Indexed by itemQuality - 1, so item qualities run from 1 to 6.
	/// </summary>
	public static string[] pickItemSFX = {
		"sfx_drop_white",
		"sfx_drop_green",
		"sfx_drop_blue",
		"sfx_drop_purple",
		"sfx_drop_gold",
		"sfx_drop_red",
	};
	
	public ParticleSystem		MoneyParticle;
	public ParticleSystem		ItemParticle;
	public Animation 		MoneyAnimation;
	public Animation 		ItemAnimation;
	#endregion
	
	public GameObject         HUDScreenFront;
	
	public UIPanel            Panel;
	
	private UILabel[]         qualityLable;
	
	/// <summary>
	/// Counts currently displayed, which can lag the DropDataManager totals while animating.
	/// </summary>
	private int[]             currQualityCount;

	/// <summary>
	/// Set by MoneyCountStart, UpdateAmount and SetAmountToCurrent; cleared once the shown money
	/// reaches the total.
	/// </summary>
	private bool              canUpdateMoneyLabel;

	/// <summary>
	/// Needs Init to have run with at least two qualityLevel entries that carry labels.
	/// </summary>
	public void LoadCurrentCount(int moneyCount, int itemCount)
	{
		currQualityCount[0] = moneyCount;
		currQualityCount[1] = itemCount;
		
		qualityLable[0].text = currQualityCount[0].ToString();
		qualityLable[1].text = currQualityCount[1].ToString();
	}
	public void Init()
	{
		// Without a main controller the component disables itself before building any arrays.
		if(TELRIRELMainController.Instance == null)
		{
			this.gameObject.SetActive(false);
			this.enabled = false;
			
			return;
		}
		
		//因為有時候會忘記加上去
		if(null == TargetPosition)
		{
			TargetPosition = this.gameObject;
		}
		#region
		if (qualityLevel != null)
		{
			qualityLable = new UILabel[qualityLevel.Length];
			currQualityCount = new int[qualityLevel.Length];
			
			GameObject item = null;
			for (int i = 0; i < qualityLevel.Length; ++i)
			{
				item = qualityLevel[i];
				if (item != null)
				{
					UILabel label = item.GetComponentInChildren<UILabel>();
					qualityLable[i] = label;
					qualityLevel[i].SetActive(true);
					
					// Only the money and item labels are reset to 0 and kept from wrapping.
					if (i == 0 || i == 1)
					{
						qualityLable[i].text = "0";
						qualityLable[i].DoNotWrapText = true;
					}
				}
				else
					qualityLable[i] = null;
			}
		}
		#endregion
	}
	
	void Update()
	{
		UpdateMoneyCount();
	}

	void OnDestroy()
	{
		// qualityLevel must be non-null here, because Length is read without a check.
		for (int i = 0; i < qualityLevel.Length; i++)
		{
			qualityLevel[i] = null;
		}
		qualityLevel = null;
		
		TargetPosition = null;
		
		this.Board = null;
		
		if (qualityLable != null)
		{
			for (int i = 0; i < qualityLable.Length; ++i)
			{
				qualityLable[i] = null;
			}
		}
		qualityLable = null;

		MRelease.ClearAllObjectPoint(this);
	}

	private void MoneyCountStart()
	{
		canUpdateMoneyLabel = true;

		if (MoneyParticle.isPlaying == false)
		{
			MoneyParticle.Play();
		}

		if (MoneyAnimation.isPlaying == false)
		{
			MoneyAnimation.Play("UI_money", PlayMode.StopSameLayer);
		}
	}


	/// <summary>
	/// The step grows with the gap: 10 above 1000, 3 above 500, otherwise 1. From 0 toward 1200 it
	/// adds 10 per frame until the gap is 1000 or less. Once the shown value is not below the
	/// total, counting stops and the value snaps to the total, which also lowers it if the total
	/// fell.
	/// </summary>
	private void UpdateMoneyCount()
	{
		if(!canUpdateMoneyLabel || TELRIRELMainController.Instance == null)
			return;
		
		int totalMoney = TELRIRELMainController.Instance.DropDataManager.moneyCount;
		if (currQualityCount[0] < totalMoney)
		{
			if (totalMoney - currQualityCount [0] > 1000) {
				currQualityCount [0] += 10;
			} else if (totalMoney - currQualityCount [0] > 500) {
				currQualityCount [0] += 3;

			} else {
				currQualityCount [0]++;
			}
			qualityLable[0].text = currQualityCount[0].ToString();
		}
		else
		{
			canUpdateMoneyLabel = false;
			if (currQualityCount[0] != totalMoney)
			{
				currQualityCount[0] = totalMoney;
				qualityLable[0].text = currQualityCount[0].ToString();
			}
		}
	}

	//設定資料的數量,一授與就要呼叫
	private void SetRewardAmountToCurrent()
	{
		if(TELRIRELMainController.Instance == null)
			return;

		int Amount = TELRIRELMainController.Instance.DropDataManager.itemCount;
		
		if (currQualityCount[1] != Amount)
		{
			currQualityCount[1] = Amount;
		}
		else
		{
			return;
		}
		
		qualityLable[1].text = currQualityCount[1].ToString();
		//執行動畫
		if (ItemParticle.isPlaying == false)
		{
			ItemParticle.Play();
		}
		if (ItemAnimation.isPlaying == false)
		{
			ItemAnimation.Play("UI_getbox", PlayMode.StopSameLayer);
		}
	}

	/// <summary>
	/// Moves the item count one step per call, so 3 toward 5 shows 4. The particle and animation
	/// are started on every call.
	/// </summary>
	private void UpdateRewardAmount()
	{
		if(TELRIRELMainController.Instance == null)
			return;

		int totalAmount = TELRIRELMainController.Instance.DropDataManager.itemCount;
		if (currQualityCount[1] < totalAmount)
		{
			currQualityCount[1]++;
		}
		else if (currQualityCount[1] != totalAmount)
		{
			currQualityCount[1] = totalAmount;
		}
		
		qualityLable[1].text = currQualityCount[1].ToString();
	
		//執行動畫
		if (ItemParticle.isPlaying == false)
		{
			ItemParticle.Play();
		}
		if (ItemAnimation.isPlaying == false)
		{
			ItemAnimation.Play("UI_getbox", PlayMode.StopSameLayer);
		}
	}

	/// <summary>
	/// Adds the three local positions to get the money board target for the flying effect.
	/// </summary>
	private Vector3 CalculateMoneyPoint()
	{
		Vector3 money;
		
		money = MoneyPoint.transform.localPosition + qualityLevel[0].transform.localPosition + TargetPosition.transform.localPosition;
		
		return money;
	}
	
	private Vector3 CalculateItemPoint()
	{
		Vector3 item;
		
		item = ItemPoint.transform.localPosition + qualityLevel[1].transform.localPosition + TargetPosition.transform.localPosition;
		
		return item;
	}


	/// <summary>
	/// 更新現在取得的奬勵的數量(金錢或物品道具數)
	/// </summary>
	public void UpdateAmount()
	{
		// Also re-arms the money count so the next Update resumes counting.
		canUpdateMoneyLabel = true;

		UpdateRewardAmount();
	}

	public void SetAmountToCurrent()
	{
		canUpdateMoneyLabel = true;
		SetRewardAmountToCurrent();
	}

	public void ShowPickSFX(TreasureObject treasureObject, WorldToScreenPoint.Del CountWorld2ScreenLocal)
	{
		GameSFX sDropSfx;
		bool IsGold = treasureObject.IsGold;

		string dropSFXName = IsGold ? pickMoneySFX : pickItemSFX[treasureObject.itemQuality-1];

		sDropSfx = SFXPools.Instance.GetPoolSFX(dropSFXName, false,"SFX/BSC/");
		sDropSfx.gameObject.transform.parent = PickSFXFolder.transform;
		sDropSfx.gameObject.transform.localPosition = Vector3.zero;
		sDropSfx.gameObject.transform.localScale = Vector3.one;
		
		// The translate delegate is set only when the component is first added, so a reused pooled
		// effect keeps the delegate from its first use.
		var setDropPoint = sDropSfx.GetComponent<WorldToScreenPointLerp>();
		
		if (setDropPoint == null)
		{
			//Add Compoent
			setDropPoint = sDropSfx.gameObject.AddComponent<WorldToScreenPointLerp>();
			setDropPoint.translateMethod = CountWorld2ScreenLocal;
		}
		
		setDropPoint.worldPoint = treasureObject.transform.position;

		//to Gold/Item board
		setDropPoint.to = treasureObject.IsGold ? CalculateMoneyPoint() : CalculateItemPoint();
		//jmp to board
		setDropPoint.onFinished = () => {
			sDropSfx.StopNotImmediate();
			GetReward(IsGold);
		};
		
		
		setDropPoint.Play();
	}

	/// <summary>
	/// 撿到金錢或其他物品/道具
	/// </summary>
	/// <param name="IsGold">如果true則取金錢否則取其他道具</param>
	public void GetReward(bool IsGold)
	{
		//to Board
		if(IsGold)
		{
			MoneyCountStart();
		}
		else
		{
			UpdateRewardAmount();
		}
	}
}
