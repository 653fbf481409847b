/*
 * Runs a timed, alternating draft in which the local player and a PvP opponent each pick three
 * formation groups into their own slots before a formation battle starts. Initialize wires the
 * player's group icons and randomly decides who opens. Init reads the opponent data from eInfo,
 * then step1 to step4 pass the turn back and forth, each filling one or two slots held in
 * nowSelect. The player picks by clicking icons and confirming with OKBtn, while the opponent's
 * picks come from the SetEFormationHero coroutine after random delays. Update counts down each
 * turn and auto-fills when it runs out, and OnOK advances Step until goFight stores the player's
 * group and enters the battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFormationPvPHeroSelect : CUIWindow
{
    public UILabel mName;
    public UILabel mGuild;
    public UILabel mWaitlb;
    public GameObject mOtherObject;
    public TweenPosition mTween;
    public GameObject mMask;
    public GameObject mTurn;

    /// <summary>
    /// The player's formation slots, filled in draft order: slot 0 on the player's first turn, then
    /// slots 1 and 2, or slots 0 and 1 and then slot 2, depending on who opens. Initialize indexes
    /// this list and eSelectHero with the same loop counter as mHeroIcon, so both need at least
    /// that many entries.
    /// </summary>
    public List<UIFormationPVPHero> mSelectHero = new List<UIFormationPVPHero>();
    public List<HeadIcon> mHeroIcon = new List<HeadIcon>();
    public List<UISprite> mFType = new List<UISprite>();
    public List<UILabel> mSelectlb = new List<UILabel>();
    public List<UISprite> mSelectsp = new List<UISprite>();
    public List<GameObject> mSelectspArrow = new List<GameObject>();
    public UILabel eName;
    public UILabel eGuild;
    public GameObject eWait;
    public UILabel eWaitlb;
    public GameObject eOtherObject;
    public TweenPosition eTween;
    public GameObject eMask;
    public GameObject eTurn;
    public List<UIFormationPVPHero> eSelectHero = new List<UIFormationPVPHero>();
    public List<HeadIcon> eHeroIcon = new List<HeadIcon>();
    public List<UISprite> eFType = new List<UISprite>();
    /// <summary>
    /// Opponent description that must be filled before Init runs. Init reads the keys "Name",
    /// "GuildName" and "Team". Each Team entry is a dictionary with "Hero", "Formation" and
    /// optionally "Sup1" and "Sup2".
    /// </summary>
    public Dictionary<string, object> eInfo = new Dictionary<string, object>();
    public List<UILabel> eSelectlb = new List<UILabel>();
    public List<UISprite> eSelectsp = new List<UISprite>();
    public List<UISprite> eSelectspArrow = new List<UISprite>();

    public UIButton OKBtn;

    public TweenScale VS_Tween;
    public GameObject VS_SFX;

    /// <summary>
    /// One-based group numbers the player has picked, kept across all steps. OnOK locks every
    /// entry, including picks from earlier turns.
    /// </summary>
    List<int> mSelected = new List<int>();
    /// <summary>
    /// Zero-based indices into eAllHero that the opponent has picked, also kept across steps. Its
    /// Count is compared with eSelectCount to tell when the opponent's turn is complete.
    /// </summary>
    List<int> eSelected = new List<int>();
    /// <summary>
    /// Slots open on the current turn, reset by each step method. setMyHero, setMyNoHero and
    /// setEHero fill or clear only these slots, and their Count is the number of picks the turn
    /// requires.
    /// </summary>
    List<UIFormationPVPHero> nowSelect = new List<UIFormationPVPHero>();
    List<object> eTeam = new List<object>();

    /// <summary>
    /// Deadline for the current turn. Each step method sets it to now plus waitSecone, and Update
    /// counts down to it.
    /// </summary>
    System.DateTime waitEnd = System.DateTime.Now;

    /// <summary>
    /// 0 means the player opens the draft, 1 means the opponent does. Initialize sets it, and every
    /// step method branches on it.
    /// </summary>
    int First = 0;
    /// <summary>
    /// Turn counter. Init leaves it at 1 after step1, and OnOK raises it on each confirm, so values
    /// 1 to 3 lead to step2 to step4 and 4 leads to the battle.
    /// </summary>
    int Step = 0;
    /// <summary>
    /// Picks the player has made on the current turn only. OnOK resets it to 0, and
    /// setMyFormationHero refuses new picks once it equals nowSelect.Count.
    /// </summary>
    int mSelectCount = 0;
    /// <summary>
    /// Running total of opponent picks expected by the end of the current turn, not per turn. With
    /// the player opening it becomes 2 at step2 and 3 at step4. With the opponent opening it
    /// becomes 1 at step1 and 3 at step3.
    /// </summary>
    int eSelectCount = 0;
    int waitSecone = 30;

    /// <summary>
    /// True while it is the player's turn. It decides which mask, turn marker and countdown label
    /// are shown and whether clicks on the player's icons are accepted.
    /// </summary>
    bool IsMe = false;

    /// <summary>
    /// One entry per opponent team member, always holding the keys "Hero", "Sup1" and "Sup2". A
    /// support is null when the team data has none.
    /// </summary>
    List<Dictionary<string, Hero>> eAllHero = new List<Dictionary<string, Hero>>();
    List<FormationType> eAllType = new List<FormationType>();

    HeroGroup hg = new HeroGroup();

    /// <summary>
    /// Arms automatic picking. Update clears it before forcing a pick, which stops the opponent
    /// coroutine from picking or confirming on its own. OnOK sets it again for the next turn,
    /// except after the last step.
    /// </summary>
    bool autoS = true;

    public void Init()
    {
        // Clears the opponent team left over from an earlier match before setEHero adds the new
        // picks.
        Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
        mName.text = Singleton<MainPlayer>.Instance.Username;
        mGuild.text = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname;

        Singleton<BattleInfo>.Instance._enemyName = eInfo["Name"].ToString();

        string guildName = eInfo["GuildName"].ToString();
        // An empty guild name is replaced by a localized fallback text.
        Singleton<BattleInfo>.Instance._guildName = !string.IsNullOrEmpty(guildName) ? guildName : Localization.Get("UI20722");

        eName.text = Singleton<BattleInfo>.Instance._enemyName;
        eGuild.text = Singleton<BattleInfo>.Instance._guildName;

        // Every later read of eTeam[i] assumes Team is a list with at least as many entries as
        // eHeroIcon.
        eTeam = eInfo["Team"] as List<object>;
        // Both masks sit ten depth levels above this window so they cover the side whose turn it
        // is not.
        mMask.GetComponent<UIPanel>().depth = Depth + 10;
        eMask.GetComponent<UIPanel>().depth = Depth + 10;
        for (int i = 0; i < eHeroIcon.Count; i++)
        {
            Dictionary<string, Hero> allHero = new Dictionary<string, Hero>();
            Dictionary<string, object> teamInfo = eTeam[i] as Dictionary<string, object>;
            Hero hero = new Hero(teamInfo["Hero"] as Dictionary<string, object>);
            allHero.Add("Hero", hero);
            if (teamInfo.ContainsKey("Sup1"))
            {
                Hero sup1 = new Hero(teamInfo["Sup1"] as Dictionary<string, object>);
                allHero.Add("Sup1", sup1);
            }
            else
            {
                // A missing support is stored as an explicit null so setEHero's key lookups always
                // find the key.
                allHero.Add("Sup1", null);
            }
            if (teamInfo.ContainsKey("Sup2"))
            {
                Hero sup2 = new Hero(teamInfo["Sup2"] as Dictionary<string, object>);
                allHero.Add("Sup2", sup2);
            }
            else
            {
                allHero.Add("Sup2", null);
            }

            eHeroIcon[i].Init(HeadIcon.IconType.Hero, hero.SkinID);
            eAllHero.Add(allHero);

            // Convert.ToInt32 accepts whatever numeric type the parsed data holds, for example a
            // long or a double, before the cast to FormationType.
            FormationType heroType = (FormationType)System.Convert.ToInt32(teamInfo["Formation"]);
            eAllType.Add(heroType);
            eFType[i].spriteName = getFormationTypeSpriteName(heroType);
        }

        // step1 runs while Step is still 0, and the increment afterwards makes Step 1, so OnOK's
        // first confirm leads to step2.
        step1();
        Step++;
    }


    /// <summary>
    /// Opens the draft with a one-pick turn. If the player opens, player slot 0 is highlighted for
    /// clicking. Otherwise opponent slot 0 opens, eSelectCount becomes 1 and the opponent coroutine
    /// starts. OKBtn is hidden until enough picks are made.
    /// </summary>
    public void step1()
    {
        nowSelect.Clear();
        ((UnityEngine.Component)OKBtn).gameObject.SetActiveSafe(false);
        waitEnd = System.DateTime.Now.AddSeconds(waitSecone);

        if (First == 0)
        {
            mSelectHero[0].CantSelect.SetActiveSafe(false);
            mSelectHero[0].SelectBG.SetActiveSafe(true);
            nowSelect.Add(mSelectHero[0]);
            IsMe = true;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
        else
        {
            eSelectHero[0].CantSelect.SetActiveSafe(false);
            eSelectHero[0].SelectBG.SetActiveSafe(true);
            nowSelect.Add(eSelectHero[0]);
            IsMe = false;
            eSelectCount = 1;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            StartCoroutine(SetEFormationHero());
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
    }

    /// <summary>
    /// Second turn, two picks by the side that did not open, into its slots 0 and 1. Only slot 0
    /// gets the SelectBG highlight. setMyHero moves the highlight as slots fill. On the opponent
    /// branch eSelectCount becomes 2, the running total after one opening pick by the player.
    /// </summary>
    public void step2()
    {
        nowSelect.Clear();
        waitEnd = System.DateTime.Now.AddSeconds(waitSecone);
        
        if (First == 0)
        {
            eSelectHero[0].CantSelect.SetActiveSafe(false);
            eSelectHero[0].SelectBG.SetActiveSafe(true);
            eSelectHero[1].CantSelect.SetActiveSafe(false);
            nowSelect.Add(eSelectHero[0]);
            nowSelect.Add(eSelectHero[1]);
            IsMe = false;
            eSelectCount = 2;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            StartCoroutine(SetEFormationHero());
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
        else
        {
            mSelectHero[0].CantSelect.SetActiveSafe(false);
            mSelectHero[0].SelectBG.SetActiveSafe(true);
            mSelectHero[1].CantSelect.SetActiveSafe(false);
            nowSelect.Add(mSelectHero[0]);
            nowSelect.Add(mSelectHero[1]);
            IsMe = true;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
    }

    /// <summary>
    /// Third turn, two picks by the opening side into its slots 1 and 2. Slot 0 was filled on
    /// step1. On the opponent branch eSelectCount becomes 3: one pick on step1 plus these two.
    /// </summary>
    public void step3()
    {
        nowSelect.Clear();
        waitEnd = System.DateTime.Now.AddSeconds(waitSecone);
        
        if (First == 0)
        {
            mSelectHero[1].CantSelect.SetActiveSafe(false);
            mSelectHero[1].SelectBG.SetActiveSafe(true);
            mSelectHero[2].CantSelect.SetActiveSafe(false);
            nowSelect.Add(mSelectHero[1]);
            nowSelect.Add(mSelectHero[2]);
            IsMe = true;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
        else
        {
            eSelectHero[1].CantSelect.SetActiveSafe(false);
            eSelectHero[1].SelectBG.SetActiveSafe(true);
            eSelectHero[2].CantSelect.SetActiveSafe(false);
            nowSelect.Add(eSelectHero[1]);
            nowSelect.Add(eSelectHero[2]);
            IsMe = false;
            eSelectCount = 3;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            StartCoroutine(SetEFormationHero());
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
    }

    /// <summary>
    /// Last turn, one pick by the side that did not open, into its slot 2. That completes three
    /// picks per side. On the opponent branch eSelectCount stays at the final total of 3.
    /// </summary>
    public void step4()
    {
        nowSelect.Clear();
        waitEnd = System.DateTime.Now.AddSeconds(waitSecone);
        
        if (First == 0)
        {
            eSelectHero[2].CantSelect.SetActiveSafe(false);
            eSelectHero[2].SelectBG.SetActiveSafe(true);
            nowSelect.Add(eSelectHero[2]);
            IsMe = false;
            eSelectCount = 3;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            StartCoroutine(SetEFormationHero());
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
        else
        {
            mSelectHero[2].CantSelect.SetActiveSafe(false);
            mSelectHero[2].SelectBG.SetActiveSafe(true);
            nowSelect.Add(mSelectHero[2]);
            IsMe = true;
            eWait.SetActiveSafe(!IsMe);
            ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(IsMe);
            mMask.SetActiveSafe(!IsMe);
            eMask.SetActiveSafe(IsMe);
            eTurn.SetActiveSafe(!IsMe);
            mTurn.SetActiveSafe(IsMe);
        }
    }

    /// <summary>
    /// Groups are numbered from 1, so icon i shows the main hero skin and formation type of group
    /// i+1. Every slot on both sides is cleared before the draft.
    /// </summary>
    public override void Initialize()
    {
        for (int i = 0; i < mHeroIcon.Count; i++)
        {
            mHeroIcon[i].button.onClick.Add(new EventDelegate(onMyHeroClick));
            int skinid = Singleton<MainPlayer>.Instance.Heros.GetHero(Singleton<MainPlayer>.Instance.FormationPVPInfor.GetIndexMainHeroID(i+1)).SkinID;

            FormationType heroType = (FormationType)Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroInforListType(i+1);
            mHeroIcon[i].Init(HeadIcon.IconType.Hero, skinid);
            mFType[i].spriteName = getFormationTypeSpriteName(heroType);

            mSelectHero[i].setNoHero();
            eSelectHero[i].setNoHero();
        }

        // Random.Range with int bounds excludes the upper bound, so First is 0 or 1 with equal
        // chance.
        First = UnityEngine.Random.Range(0,2);
        OKBtn.onClick.Add(new EventDelegate(OnOK));
    }

    /// <summary>
    /// Clicks are ignored on the opponent's turn. The clicked icon's position in mHeroIcon plus one
    /// gives the group number.
    /// </summary>
    void onMyHeroClick() 
    {
        if (!IsMe)
            return;

        HeadIcon ss = UIButton.current.GetComponent<HeadIcon>();
        if (ss != null)
        {
            setMyFormationHero( mHeroIcon.IndexOf(ss)+1 );
        }
    }

    /// <summary>
    /// Toggles group i, which counts from 1. An unpicked group fills the next open slot unless the
    /// turn's quota is already met, and OKBtn appears when the quota is reached. A picked group is
    /// cleared again and OKBtn is hidden. For example, on a two-pick turn the first click leaves
    /// mSelectCount at 1 with OKBtn hidden, and the second click brings it to 2 and shows OKBtn.
    /// </summary>
    void setMyFormationHero(int i)
    {
        if( !mSelected.Contains(i) )
        {
            if (mSelectCount == nowSelect.Count)
                return;

            setMyHero(i);
            mSelected.Add(i);
            mSelectCount++;

            mSelectlb[i-1].gameObject.SetActiveSafe(true);
            mSelectlb[i-1].text = Localization.Get("UI310053");
            mSelectsp[i-1].gameObject.SetActiveSafe(true);
            mSelectspArrow[i-1].gameObject.SetActiveSafe(false);
            if (mSelectCount == nowSelect.Count)
            {
                OKBtn.gameObject.SetActiveSafe(true);
            }
        }
        else
        {
            setMyNoHero(i);
            mSelected.Remove(i);
            mSelectCount--;

            mSelectlb[i-1].gameObject.SetActiveSafe(false);
            mSelectsp[i-1].gameObject.SetActiveSafe(false);
            mSelectspArrow[i-1].gameObject.SetActiveSafe(true);
            OKBtn.gameObject.SetActiveSafe(false);
        }

    }

    /// <summary>
    /// Puts group index into the first empty slot of nowSelect and removes that slot's highlight.
    /// Any later empty slots get the highlight, while filled slots are left as they are.
    /// </summary>
    void setMyHero(int index)
    {
        bool IsIn = false;
        for(int i=0; i<nowSelect.Count; i++)
        {
            if (!nowSelect[i].HasData() && !IsIn)
            {
                IsIn = true;
                nowSelect[i].Setting(index, Depth, null);
                nowSelect[i].SelectBG.SetActiveSafe(false);
            }
            else if(!nowSelect[i].HasData())
            {
                nowSelect[i].SelectBG.SetActiveSafe(true);
            }
        }
    }

    /// <summary>
    /// Clears every current-turn slot holding group index. It then highlights only the first empty
    /// slot, so the highlight always marks where the next pick will go.
    /// </summary>
    void setMyNoHero(int index)
    {
        for (int i = 0; i < nowSelect.Count; i++)
        {
            if (nowSelect[i].HasData() && nowSelect[i].herogroup == index)
            {
                nowSelect[i].setNoHero();
            }
        }

        bool IsIn = false;
        for (int i = 0; i < nowSelect.Count; i++)
        {
            if (!nowSelect[i].HasData() && !IsIn)
            {
                nowSelect[i].SelectBG.SetActiveSafe(true);
                IsIn = true;
            }
            else
            {
                nowSelect[i].SelectBG.SetActiveSafe(false);
            }
        }
    }

    /// <summary>
    /// Places opponent team member index, counting from 0, into the first empty current-turn slot.
    /// It applies the enemy parameters to the hero and any supports, then computes formation
    /// attributes. It records the pick in eSelected and appends the hero, team entry and formation
    /// type to BattleInfo for the battle. If no slot is empty, nothing is recorded.
    /// </summary>
    void setEHero(int index)
    {
        bool IsIn = false;
        for(int i=0; i<nowSelect.Count; i++)
        {
            if (!nowSelect[i].HasData() && !IsIn)
            {
                IsIn = true;
                Hero sup1 = null, sup2 = null, eHero = null;
                if (eAllHero[index].ContainsKey("Hero"))
                {
                    eHero = eAllHero[index]["Hero"];
                }
                if (eAllHero[index].ContainsKey("Sup1"))
                {
                    sup1 = eAllHero[index]["Sup1"];
                }
                if( eAllHero[index].ContainsKey("Sup2") )
                {
                    sup2 = eAllHero[index]["Sup2"];
                }

                // Marks the opponent's icon for this member with the same localized label OnOK
                // uses for confirmed picks.
                eSelectlb[index].gameObject.SetActiveSafe(true);
                eSelectlb[index].text = Localization.Get("UI310054");
                eSelectsp[index].gameObject.SetActiveSafe(true);

                Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref eHero);
                if (sup1 != null)
                {
                    Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref sup1);
                }
                if (sup2 != null)
                {
                    Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref sup2);
                }


                nowSelect[i].SettingEnemy(Depth, eHero, sup1, sup2, (int)eAllType[index]);
                nowSelect[i].SelectBG.SetActiveSafe(false);
                eSelected.Add(index);
                eHero.GetOtherAddAttrbute(true);
                CommonData.Instance.GetFormationAttribute(eHero, sup1, sup2, (int)eAllType[index], true);
                // The main hero gets the enemy parameters a second time, now with the extra flag,
                // after the formation attribute has been computed.
                Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref eHero, true);

                Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(eHero);
                Singleton<BattleInfo>.Instance.eAllHero.Add(eAllHero[index]);
                Singleton<BattleInfo>.Instance.eAllType.Add(eAllType[index]);
            }
            else if(!nowSelect[i].HasData())
            {
                nowSelect[i].SelectBG.SetActiveSafe(true);
            }
        }
    }

    /// <summary>
    /// Confirms the current turn: locks every group the player has picked so far, then runs the
    /// next step from Step. At step 4 it clears the turn UI and starts goFight, returning before
    /// autoS is re-armed. After steps 1 to 3, autoS is set again so the new turn can time out.
    /// </summary>
    void OnOK()
    {
        mSelectCount = 0;
        for (int i = 0; i < mSelected.Count; i++)
        {
            mHeroIcon[mSelected[i] - 1].button.isEnabled = false;
            mSelectlb[mSelected[i] - 1].gameObject.SetActiveSafe(true);
            mSelectlb[mSelected[i] - 1].text = Localization.Get("UI310054");
            mSelectsp[mSelected[i] - 1].gameObject.SetActiveSafe(true);
            mSelectspArrow[mSelected[i] - 1].gameObject.SetActiveSafe(false);
        }
        ((UnityEngine.Component)OKBtn).gameObject.SetActiveSafe(false);

        switch (Step)
        {
            case 1:
                Step++;
                step2();
                break;
            case 2:
                Step++;
                step3();
                break;
            case 3:
                Step++;
                step4();
                break;
            case 4:
                Step++;
                mMask.SetActiveSafe(false);
                eMask.SetActiveSafe(false);
                eTurn.SetActiveSafe(false);
                mTurn.SetActiveSafe(false);
                StartCoroutine_Auto(goFight());
                return;
            default:
                break;
        }

        autoS = true;
    }

    /// <summary>
    /// Fills the rest of the current turn. On the player's turn it picks unpicked groups in icon
    /// order until the quota is met. On the opponent's turn it offers each unpicked team member in
    /// index order to setEHero, which only fills slots that are still empty.
    /// </summary>
    void AutoSelect()
    {
        if (IsMe)
        {
            for (int i = 0; i < mHeroIcon.Count; i++)
            {
                if (!mSelected.Contains(i + 1) && mSelectCount < nowSelect.Count)
                {
                    setMyFormationHero(i + 1);
                }
            }
        }
        else
        {
            StopCoroutine(SetEFormationHero());
            for (int i = 0; i < eAllHero.Count; i++)
            {
                if (!eSelected.Contains(i) && mSelectCount < nowSelect.Count)
                {
                    setEHero(i);
                }
            }
        }
    }

    /// <summary>
    /// Makes the opponent's picks for one turn. Each pass waits a random whole number of seconds
    /// depending on how many picks the opponent has made and who opened. With the player opening,
    /// the first pick waits 3 to 9 seconds. It then draws random indices until it finds an unpicked
    /// member and fills a slot. Whenever eSelected.Count reaches eSelectCount it confirms the turn
    /// and stops.
    /// </summary>
    IEnumerator SetEFormationHero()
    {
        for (int i = 0, max = nowSelect.Count; i < max; i++)
        {
            // The checks before and after the wait, and during the redraw loop, stop the coroutine
            // once the target is met, for example when a timeout has already filled the slots.
            if (eSelected.Count == eSelectCount)
            {
                if (!IsMe)
                {
                    OnOK();
                }
                yield break;
            }

            if (First == 0)
            {
                if( eSelected.Count == 0 )
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(3,10));
                }
                else if (eSelected.Count == 1)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(1,8));
                }
                else if (eSelected.Count == 2)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(1,3));
                }
            }
            else
            {
                if (eSelected.Count == 0)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(3,10));
                }
                else if (eSelected.Count == 1)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(3,8));
                }
                else if (eSelected.Count == 2)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(2,6));
                }
            }

            if (eSelected.Count == eSelectCount)
            {
                if (!IsMe)
                {
                    OnOK();
                }
                yield break;
            }

            int r = UnityEngine.Random.Range(0, eAllHero.Count);
            
            // The redraw loop and setEHero run only while autoS is set. Once Update has taken over
            // the turn, this coroutine picks nothing more.
            while (eSelected.Contains(r) && autoS)
            {
                if (eSelected.Count == eSelectCount)
                {
                    if (!IsMe)
                    {
                        OnOK();
                    }
                    yield break;
                }
                r = UnityEngine.Random.Range(0, eAllHero.Count);
            }

            if (eSelected.Count == eSelectCount)
            {
                if (!IsMe)
                {
                    OnOK();
                }
                yield break;
            }

            if (autoS)
            {
                setEHero(r);
            }
        }

        // Reached after one pass per open slot. Confirms the turn unless the timeout path has
        // already done so.
        if (autoS)
        {
            OnOK();
        }
    }


    /// <summary>
    /// Plays the versus transition: hides the waiting UI, waits 1 second, starts the tweens and
    /// effect, plays the sound after 0.6 seconds and waits 1.4 more. It then computes formation
    /// attributes for each player slot and builds the battle group from the slots' main heroes.
    /// newIdx records which group sits in each slot, so the stored formation list follows draft
    /// order.
    /// </summary>
    IEnumerator goFight()
    {
        eWait.SetActiveSafe(false);
        ((UnityEngine.Component)mWaitlb).gameObject.SetActiveSafe(false);
        ((UnityEngine.Component)OKBtn).gameObject.SetActiveSafe(false);
        mOtherObject.SetActiveSafe(false);
        eOtherObject.SetActiveSafe(false);
        yield return new WaitForSeconds(1f);

        mTween.enabled = true;
        eTween.enabled = true;
        VS_SFX.SetActiveSafe(true);
        VS_Tween.enabled = true;

        yield return new WaitForSeconds(0.6f);
        Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_PVPOpen", 0f, false);
        yield return new WaitForSeconds(1.4f);

        // Three entries, one per player slot, matching the three picks each side makes.
        List<int> newIdx = new List<int>{0,0,0};

        for (int i = 0, max = mSelectHero.Count; i < max; i++)
        {
            CommonData.Instance.GetFormationAttribute(Singleton<MainPlayer>.Instance.GetHeroByID(mSelectHero[i].mainheroID),
                Singleton<MainPlayer>.Instance.GetHeroByID(mSelectHero[i].supportheroID1),
                Singleton<MainPlayer>.Instance.GetHeroByID(mSelectHero[i].supportheroID2),
                (int)mSelectHero[i].type, false);
            hg.m_Group[i] = new GroupInfo(mSelectHero[i].mainheroID);
            newIdx[i] = mSelectHero[i].herogroup;
            Singleton<MainPlayer>.Instance.GetHeroByID(mSelectHero[i].mainheroID).GetOtherAddAttrbute(true);
            Singleton<MainPlayer>.Instance.GetHeroByID(mSelectHero[i].mainheroID).GetOtherAddPower();
        }

        Singleton<MainPlayer>.Instance.FormationPVPInfor.SwitchHeroInfoList(newIdx);
        // Group 6 holds the drafted team. Any existing group 6 is replaced, and BattleInfo is
        // pointed at it before the battle is entered.
        if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(6))
        {
            Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[6] = hg;
        }
        else
        {
            Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.Add(6, hg);
        }

        Singleton<BattleInfo>.Instance.teamGroupID = 6;
        Singleton<BattleInfo>.Instance.EnterFormationPVP();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIFormationPvPHeroSelect";
    }
    public override bool OnUndo()
    {
        return true;
    }

    /// <summary>
    /// Maps the three formation types to their icon sprites. Any other type gets an empty sprite
    /// name.
    /// </summary>
    string getFormationTypeSpriteName(FormationType type)
    {
        switch (type)
        {
            case FormationType.ATK:
                return "ID_UI_p399";

            case FormationType.HP:
                return "ID_UI_p400";

            case FormationType.DEF:
                return "ID_UI_p398";

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Shows whole seconds left on the label of the side whose turn it is. At zero it disarms
    /// autoS, fills the remaining picks and confirms, once per turn. For example, 29.7 seconds left
    /// shows as 29. Pressing the L key forces the same auto-fill and confirm at any time.
    /// </summary>
    void Update()
    {
        int time = (int)(waitEnd - System.DateTime.Now).TotalSeconds;
        if (IsMe)
        {
            if (time <= 0)
            {
                time = 0;
                if (autoS)
                {
                    autoS = false;
                    AutoSelect();
                    OnOK();
                }
            }
            mWaitlb.text = time.ToString();
        }
        else
        {
            if (time <= 0)
            {
                time = 0;
                if (autoS)
                {
                    autoS = false;
                    AutoSelect();
                    OnOK();
                }
            }
            eWaitlb.text = time.ToString();
        }

        if (Input.GetKeyDown("l"))
        {
            autoS = false;
            AutoSelect();
            OnOK();
        }

    }
}
