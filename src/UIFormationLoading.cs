/*
 * Fills a PVP loading screen. Start writes team and guild names, raises every panel's sorting
 * order and calls Refresh. Refresh sets up the player slots and the enemy slots, and copies each
 * slot's type into TELRIRELMainController's formation arrays. Enemy slots beyond the enemy count
 * are set up empty. OnDestroy clears the shared enemy lists.
 */
using UnityEngine;

public class UIFormationLoading : MonoBehaviour {

	public UILabel leftTeam;
	public UILabel rightTeam;
	public UILabel leftName;
	public UILabel rightName;

	public UILabel leftProogress;
	public UILabel rightProogress;

	public UIFormationPVPHero[] players = new UIFormationPVPHero[3];
	public UIFormationPVPHero[] enemys = new UIFormationPVPHero[3];

	public UIPanel[] playerPanels = new UIPanel[3];
	public UIPanel[] enemyPanels = new UIPanel[3];
	// Use this for initialization
	void Start () {
		leftTeam.text = MainPlayer.Instance.Username;
		rightTeam.text = BattleInfo.Instance._enemyName;
		leftName.text = MainPlayer.Instance.GuildInformation.GuildInfor.guildname;
		rightName.text = BattleInfo.Instance._guildName;

		for (int i = playerPanels.Length-1; i >= 0; i--)
		{
			playerPanels[i].sortingOrder = 5;
		}
		for (int i = enemyPanels.Length-1; i >= 0; i--)
		{
			enemyPanels[i].sortingOrder = 5;
		}
		Refresh();
	}

	/// <summary>
	/// The percent uses integer math, and the left side runs 25% ahead, capped at 100. For example,
	/// progress 60 of 100 shows 75% on the left and 60% on the right.
	/// </summary>
	public void onLoadProgress(int progress, int count = 100)
	{
		int pro = progress * 100/ count;
		leftProogress.text = (Mathf.Min(pro + pro/ 4, 100).ToString()) + "%";
		rightProogress.text = (pro > 99 ? 100 : pro).ToString() + "%";
	}

	public void Refresh()
	{
		for (int i = 0; i < players.Length; ++i)
		{
			players[i].Setting((i + 1), 601);
			TELRIRELMainController.Instance.pFormationType[i] = players[i].type;
		}

		for (int i = BattleInfo.Instance.eAllHero.Count - 1; i >= 0; i--)
		{
			enemys[i].SettingEnemy(601, BattleInfo.Instance.eAllHero[i]["Hero"], BattleInfo.Instance.eAllHero[i]["Sup1"], BattleInfo.Instance.eAllHero[i]["Sup2"],
				(int)BattleInfo.Instance.eAllType[i]);
			TELRIRELMainController.Instance.eFormationType[i] = enemys[i].type;
		}

		// Slots with no matching enemy are set up with no heroes and type 0.
		for (int i = enemys.Length - 1; i >= BattleInfo.Instance.eAllHero.Count ; i--)
		{
			enemys[i].SettingEnemy(601, null, null, null, 0);
			TELRIRELMainController.Instance.eFormationType[i] = enemys[i].type;
		}

	}

	void OnDestroy()
	{
		// Clears the shared battle lists, so a later Refresh finds no enemies.
		BattleInfo.Instance.eAllHero.Clear();
		BattleInfo.Instance.eAllType.Clear();
	}

}
