/*
 * Drives the arena loading screen, which has four hero blocks: 0 and 1 for the player's side and 2
 * and 3 for the opponents. Start fills the blocks from BattleInfo and MainPlayer, records in
 * m_bhero which blocks hold a hero, and sets panel depths and sorting orders. play starts either
 * the versus animation or the loading phase. During loading, Update ticks a fake progress value
 * while onLoadProgress feeds real progress, and both pass through onFakeProgress, which only moves
 * the bar forward. Once real progress reaches 99 percent, every block is set to 100 and the
 * callback given to play runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class UIAram_loading : MonoBehaviour {
    /// <summary>
    /// Set by play and invoked by onLoadProgress when loading finishes, so play must run before the
    /// final progress report for it to fire.
    /// </summary>
    public System.Action callback;
    public Animation ani;
    /// <summary>
    /// Fake percentages per block; only indices 2 and 3 are ever raised, each capped at 100.
    /// </summary>
    List<int> charbar = new List<int>(new int[] { 0, 0, 0, 0 });

    /// <summary>
    /// Only sets the tick interval: Update advances the fake progress once counter passes
    /// totalcount / 10, which is every 11 frames.
    /// </summary>
    int totalcount = 100;
    /// <summary>
    /// Highest progress shown so far; onFakeProgress ignores any value that is not above it.
    /// </summary>
    int nowbar = 0;
    bool startloading = false;
    int counter = 0;
    int process = 0;

    public UIPanel m_VSPanel;
    public GameObject m_sfxVs;
    /// <summary>
    /// Marks which blocks hold a hero; label updates skip the others.
    /// </summary>
    List<bool> m_bhero = new List<bool>(new bool[] { false, false, false, false });
    int realprocess = -1;
    public List<UIBlock_ARAM_Hero> listhero = new List<UIBlock_ARAM_Hero>();

    /// <summary>
    /// Ticks only between play(Loading) and the final onLoadProgress, which clears startloading.
    /// </summary>
    void Update() {
        if (startloading) {
            counter++;
            if (counter > totalcount / 10) {
                process++;
                onFakeProgress(process);
                counter = 0;
            }
        }
    }

    /// <summary>
    /// Begin shows the versus effect, plays the motion clip and calls onFinish 1.5 seconds after
    /// the animation coroutine calls back. Loading hides the effect and starts the fake ticks.
    /// Finish has no effect.
    /// </summary>
    public void play(PlayType type, System.Action onFinish = null) {
        callback = onFinish;
        switch (type) {
            case PlayType.Begin:
                m_sfxVs.gameObject.SetActiveSafe(true);
                StartCoroutine(ani.PlayWithOptionsCrossFade("Aram_laoding_motion", () => {
                    StartCoroutine(Delay(1.5f, () => {
                        if (onFinish != null) {
                            onFinish();
                        }
                    }));
                }));
                break;
            case PlayType.Loading:
                m_sfxVs.gameObject.SetActiveSafe(false);
                startloading = true;
                break;
            case PlayType.Finish:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Converts progress out of count to a whole percent, so 45 of 60 gives 75. The own-side labels
    /// show that real percent, while the opponent bar is pushed to percent + percent / 4, which is
    /// 93 for 75, so the opponent bar runs ahead of the real value.
    /// </summary>
    public void onLoadProgress(int progress, int count = 100) {
        int percent = progress * 100 / count;

        if (m_bhero[0]) {
            listhero[0].Lb_loading.text = percent.ToString() + "%";
        }
        if (m_bhero[1]) {
            listhero[1].Lb_loading.text = percent.ToString() + "%";
        }
        onFakeProgress(percent + percent / 4); // 加速进度条的加载

        // At 99 percent or more, every block is set to 100, the fake ticking stops and the
        // callback runs. In story mode the opponent labels are also cleared and moved, because
        // those blocks are computer-controlled.
        if (percent >= 99) {
            nowbar = 100;
            for (int i = 0; i < 4; i++) {
                listhero[i].SetLoading(nowbar, false);
                if (BattleInfo.getLevelBattleType(Singleton<BattleInfo>.Instance.levelID) == Game.BattleType.ARAMStory) {
                    if (i == 2 || i == 3) {
                        listhero[i].Lb_loading.transform.localPosition = new Vector3(6, -280);
                        listhero[i].Lb_GuildName.gameObject.SetActiveSafe(false);
                        listhero[i].Lb_loading.text = string.Empty; 
                    }
                }
            }
            startloading = false;
            if (callback != null) {
                callback();
            }
        }
    }

    /// <summary>
    /// For each step from nowbar up to progress, it adds three random increments, each to block 2
    /// or 3, because Random.Range with int bounds excludes 4. Going from 10 to 12 is two steps, so
    /// six increments are split between the two counters. The opponent labels then show charbar[2];
    /// in story mode they are blanked and moved instead.
    /// </summary>
    public void onFakeProgress(int progress) {
        if (progress > nowbar) {
            for (int i = nowbar; i < progress; i++) {
                for (int j = 0; j < 3; j++) {
                    int icount = UnityEngine.Random.Range(2, 4);

                    charbar[icount]++;
                    if (charbar[icount] > 100) {
                        charbar[icount] = 100;
                    }
                }
            }

            nowbar = progress;
            for (int i = 2; i < 4; i++) {
                if (BattleInfo.getLevelBattleType(Singleton<BattleInfo>.Instance.levelID) == Game.BattleType.ARAMStory) {
                    if (i == 2 || i == 3) {
                        listhero[i].Lb_loading.transform.localPosition = new Vector3(6, -280);
                        listhero[i].Lb_GuildName.gameObject.SetActiveSafe(false);
                        listhero[i].Lb_loading.text = string.Empty;
                        continue;
                    }
                }
                if (m_bhero[i]) {
                    listhero[i].Lb_loading.text = charbar[2] + "%";
                }
            }
        }
    }

    /// <summary>
    /// Opponent heroes 0 and 1 go to blocks 2 and 3, a mercenary takes block 1, and the player's
    /// team group fills the remaining own blocks from slot key 0 upward.
    /// </summary>
    void Start() {   
        // Tiles are filled only on the server, or when there is no TELRIRELMainController instance.
        if (Singleton<BattleInfo>.Instance.Server || TELRIRELMainController.Instance == null)
        {
            List<Hero> _fightHero = Singleton<BattleInfo>.Instance.PVPOpponentTeam;
            if (_fightHero.Count > 0)
            {
                // 0战队 1玩家 2 人机 3人机
                if (BattleInfo.getLevelBattleType(Singleton<BattleInfo>.Instance.levelID) == Game.BattleType.ARAMStory)
                {
                    // Story opponents are passed as computer cards with blank player and guild
                    // data, and the shared enemy name is overwritten with UI20272.
                    SetHero(listhero[2], _fightHero[0], string.Empty, string.Empty, string.Empty, string.Empty, true);
                    Singleton<BattleInfo>.Instance._enemyName = Localization.Get("UI20272");
                }
                else
                {
                    SetHero(listhero[2], _fightHero[0], Singleton<BattleInfo>.Instance._enemyName,
                        Singleton<BattleInfo>.Instance._guildName, Singleton<BattleInfo>.Instance._guildIcon, Singleton<BattleInfo>.Instance._guildFrame);
                }
                m_bhero[2] = true;
            }
            if (_fightHero.Count > 1)
            {
                if (BattleInfo.getLevelBattleType(Singleton<BattleInfo>.Instance.levelID) == Game.BattleType.ARAMStory)
                {
                    SetHero(listhero[3], _fightHero[1], string.Empty, string.Empty, string.Empty, string.Empty, true);
                    Singleton<BattleInfo>.Instance._enemyName = Localization.Get("UI20272");
                }
                else
                {
                    SetHero(listhero[3], _fightHero[1], Singleton<BattleInfo>.Instance._enemyName,
                        Singleton<BattleInfo>.Instance._guildName, Singleton<BattleInfo>.Instance._guildIcon, Singleton<BattleInfo>.Instance._guildFrame);
                }
                m_bhero[3] = true;
            }
            int count = 2;

            // A mercenary gets the mercenary account's name but the player's own guild data, and
            // lowers count to 1 so the group loop fills only block 0.
            if (Singleton<BattleInfo>.Instance.Mercenary.Count > 0)
            {
                count--;
                SetHero(listhero[1], Singleton<BattleInfo>.Instance.Mercenary[0],
                    Singleton<BattleInfo>.Instance._mercenaryAccountName,
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname,
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildicon,
                    Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildrank);
                m_bhero[1] = true;
            }

            // A slot is read only if the current team group has key i. A block is marked present
            // only when GetHeroByID returns a hero, but SetHero runs either way and empties the
            // block for a null hero.
            for (int i = 0; i < count; i++)
            {
                // 其他雇佣兵都不处理
                if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[Singleton<BattleInfo>.Instance.teamGroupID].m_Group.ContainsKey(i))
                {
                    int heroid = Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[Singleton<BattleInfo>.Instance.teamGroupID].m_Group[i].m_iID; //英雄ID
                    Hero item = Singleton<MainPlayer>.Instance.GetHeroByID(heroid);// 英雄

                    SetHero(listhero[i], item, Singleton<MainPlayer>.Instance.Username, Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname,
                        Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildicon, Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildrank);
                    if (item != null) {
                        m_bhero[i] = true;
                    }
                }
            }
        }

        // 相关层级
        for (int i = 0; i < 4; i++) {
            // Hero panels sit one depth above the loading panel and the versus panel two above it,
            // so the versus art draws over the heroes; its particles get sorting order 6, above
            // the heroes' 5.
            listhero[i].charpanel.depth = GetComponent<UIPanel>().depth + 1;
            listhero[i].charpanel.sortingOrder = 5;
        }
        m_VSPanel.depth = GetComponent<UIPanel>().depth + 2;

        if (m_bhero[0] && m_bhero[1]) {
            realprocess = UnityEngine.Random.Range(0, 2);
        }
        else {
            // 如果己方只有一队就会让 己方一队ui亮起
            realprocess = 0;
        }
        ParticleSystem[] particleList = m_VSPanel.gameObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particleList.Length; i++)
        {
            particleList[i].renderer.sortingOrder = 6;
        }
    }

    /// <summary>
    /// Waits sec seconds of scaled game time, then runs onComplete if one was given.
    /// </summary>
    public IEnumerator Delay(float sec, System.Action onComplete) {
        yield return new WaitForSeconds(sec);
        if (onComplete != null) {
            onComplete();
        }
    }

    void SetHero(UIBlock_ARAM_Hero _aramhero, Hero hero, string PlayerName, string GuildName, string GuildIcon, string GuildFrame, bool iscomputer = false)
    {
        _aramhero.SetHero(hero, PlayerName, GuildName, GuildIcon, GuildFrame, iscomputer);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public enum PlayType
    {
        Begin,
        Loading,
        Finish,
    }
}
