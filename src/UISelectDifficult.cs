/*
 * Shows the difficulty choices for one stage and the plays left on it. Init maps each UILevel slot
 * i to level ID StageID*100+i+1 and hides slots with no level table row. It then calls
 * RefreshPlayTimes, which sets canplay, and uses canplay to decide how slots for unopened levels
 * are locked or greyed. IsActiveQuest swaps the cost label, count label and buy button fields to a
 * second set and starts the countdown in Update; it must run before Init so those fields are the
 * ones written. buyCaveTimes buys a reset through the web service and then refreshes the counts,
 * and onSubDestroy reruns Init with the cached arguments.
 */
using UnityEngine;
using WebService;
using System.Linq;
using System;
using System.Collections.Generic;

public class UISelectDifficult : CUIWindow
{
    /// <summary>
    /// Set one step above the window depth in Initialize so it draws over the window.
    /// </summary>
    public UIPanel panel;

    // 普通副本
    public UILabel staminaCost;
    public UILabel Timescount;
    public UIButton BuyTimesBtn;
    public UILabel Title;

    // 特殊副本
    public UILabel staminaCost2;
    public UILabel Timescount2;
    public UILabel endTimeLabel;
    public UIButton BuyTimesBtn2;
    /// <summary>
    /// IsActiveQuest hides this object and shows spriteObject2 in its place.
    /// </summary>
    public UnityEngine.GameObject spriteObject;
    public UnityEngine.GameObject spriteObject2;
    /// <summary>
    /// In the active layout, when plays remain, timesObject is moved to this object's position.
    /// </summary>
    public UnityEngine.GameObject timesPos;
    public UnityEngine.GameObject timesObject;
    /// <summary>
    /// Slot index i stands for level StageID*100+i+1, and the slot count is also passed to
    /// getCaveUseCount.
    /// </summary>
    public List<UILevel> LevelList = new List<UILevel>();

    /// <summary>
    /// Set only by IsActiveQuest; it drives the countdown in Update and the active layout branch in
    /// RefreshPlayTimes.
    /// </summary>
    public bool isActive = false;

    // Cache Data
    private int stageId = 0;
    /// <summary>
    /// Kept, together with stageId, so the onSubDestroy callback can rerun Init with the same
    /// arguments.
    /// </summary>
    private int maxcount = 0;

    /// <summary>
    /// Whether plays remain, as set by RefreshPlayTimes; Init reads it after that call to choose
    /// how slots are locked.
    /// </summary>
    private bool canplay = true;
    /// <summary>
    /// Update subtracts DateTime.UtcNow from this value, so the time passed to IsActiveQuest is
    /// treated as UTC.
    /// </summary>
    private System.DateTime endTime = System.DateTime.Now;
    private Game.BattleType battletype = Game.BattleType.Normal;

    /// <summary>
    /// 窗口初始化
    /// </summary>
    public override void Initialize()
    {
        panel.depth = this.Depth + 1;

        // 副本列表刷新时restart回调
        onSubDestroy.Add(() => { Init(stageId, maxcount); });

        // Both buttons make the same call, with no callback to run after the purchase.
        BuyTimesBtn.onClick.Add(new EventDelegate(() =>
        {
            buyCaveTimes(false, null);
        }));
        BuyTimesBtn2.onClick.Add(new EventDelegate(() =>
        {
            buyCaveTimes(false, null);
        }));
    }

    /// <summary>
    /// prefab路径
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UISelectDifficult";
    }

    /// <summary>
    /// ESC处理函数
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// When isActive, rewrites the remaining time each frame. With 1 day 3 hours left, key UI164001
    /// is used with %day set to 1. With 5 h 7 min 9 s left, key UI164002 is used and shows 05, 07,
    /// 09. Once the time has passed, the label keeps its last text.
    /// </summary>
    void Update()
    {
        if (isActive)
        {
            TimeSpan span = endTime - DateTime.UtcNow;
            if (span.TotalSeconds > 0)
            {
                if (span.Days >= 1)
                {
                    string s = Localization.Get("UI164001")
                        .Replace("%day", span.Days.ToString());
                    endTimeLabel.text = s;
                }
                else
                {
                    string s = Localization.Get("UI164002")
                        .Replace("%hour", string.Format("{0:00}", span.Hours))
                        .Replace("%min", string.Format("{0:00}", span.Minutes))
                        .Replace("%sec", string.Format("{0:00}", span.Seconds));
                    endTimeLabel.text = s;
                }
            }
        }
    }

    /// <summary>
    /// Redirects the shared fields to the special-instance widgets, so Init and RefreshPlayTimes
    /// write into those widgets.
    /// </summary>
    public void IsActiveQuest(System.DateTime dt)
    {
        spriteObject.SetActiveSafe(false);
        spriteObject2.SetActiveSafe(true);
        staminaCost = staminaCost2;
        Timescount = Timescount2;
        BuyTimesBtn = BuyTimesBtn2;
        isActive = true;
        endTime = dt;
    }

    public void Init(int StageID, int max_count = 0)
    {
        stageId = StageID;
        maxcount = max_count;

        // The first difficulty's stamina cost is shown for the whole stage; StageID 12 reads level
        // 1201.
        int levelID = StageID * 100 + 1;
        staminaCost.text = Singleton<CUIManager>.Instance.greenlb + CommonData.Instance.mLevelTable.GetValue<string>(levelID, "StaminaCost");

        for (int i = 0; i < LevelList.Count; i++)
        {
            // Example: StageID 12, slot 2 gives 1203. Slots without a row are hidden, and the
            // second loop skips them through activeSelf.
            int stagelevel = StageID * 100 + i + 1;
            if (CommonData.Instance.mLevelTable.HasKey(stagelevel))
            {
                LevelList[i].LevelID = stagelevel;
            }
            else
            {
                LevelList[i].gameObject.SetActiveSafe(false);
            }
        }

        // Must come before the loop below, because that loop reads the canplay value set here.
        RefreshPlayTimes();

        battletype = BattleInfo.getLevelBattleType(stageId);
        // Festival stages take their title from the group table's TitleID key; all other stages
        // use a fixed title.
        if (battletype == Game.BattleType.Festival)
        {
            Title.text = Localization.Get(CommonData.Instance.mLevelGroupTable.GetValue<string>(stageId, "TitleID"));
        }
        else
        {
            Title.text = Localization.Get("UI20401");
        }

        for (int i = 0; i < LevelList.Count; i++)
        {
            if (!LevelList[i].gameObject.activeSelf)
                continue;

            // Festival stages force every visible slot to the CP level type.
            if (battletype == Game.BattleType.Festival)
            {
                LevelList[i].Type = LevelType.CP;
            }


            int levelId = LevelList[i].LevelID;

            int versioncode = CommonData.Instance.mLevelTable.GetValue<int>(levelId, "Version", 0);

            List<UITexture> texture = new List<UITexture>();
            // Collects the slot's textures so setTexture can grey them.
            LevelList[i].GetComponentsInChildren(texture);

            // 判断版本
            if (!CommonData.Instance.IsVersionEnable(versioncode))
            {
                // A level whose version is not enabled is disabled, greyed and given an alert
                // listener, then hidden.
                if (LevelList[i].gameObject.activeInHierarchy)
                {
                    LevelList[i].enabled = false;
                    setTexture(texture);
                    LevelList[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1012"));
                    }));

                    LevelList[i].gameObject.SetActiveSafe(false);
                }
            }
            else if (canplay)
            {
                // With plays left, an opened level is linked to this window and kept as is; an
                // unopened one is disabled and greyed, and clicking it shows the required team
                // level.
                if (Singleton<MainPlayer>.Instance.IsLevelOpen(levelId))
                {
                    LevelList[i].ui = this;
                    continue;
                }

                LevelList[i].enabled = false;
                setTexture(texture);
                LevelList[i].GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
                {
                    // 等级不足
                    string TeamLevelText = CommonData.Instance.mLevelTable.GetValue<string>(UIButton.current.GetComponent<UILevel>().LevelID, "TeamLevel");
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1007").Replace("%level", TeamLevelText));
                }));
            }
            else
            {
                // With no plays left, every slot stays enabled and linked to this window; only
                // unopened levels are greyed.
                LevelList[i].ui = this;
                if (!Singleton<MainPlayer>.Instance.IsLevelOpen(StageID * 100 + (i + 1)))
                {
                    setTexture(texture);
                }
            }
        }

        Singleton<CUIManager>.Instance.SetSoftClipSfx(panel, this);
    }

    /// <summary>
    /// Applies the gray shader and colour to each texture. It then uses the first texture's parent
    /// as the slot root, hides every particle system under it and hides the first UILabel found
    /// there. It expects at least one texture.
    /// </summary>
    void setTexture(List<UITexture> texture)
    {
        for (int i = 0, imax = texture.Count; i < imax; ++i)
        {
            UITexture item = texture[i];
            item.shader = Resources.Load("Shaders/Unlit - Transparent Colored (Gray)") as Shader;
            item.color = Color.gray;
        }

        List<ParticleSystem> particles = new List<ParticleSystem>();
        texture[0].gameObject.transform.parent.GetComponentsInChildren(particles);
        for (int i = 0, imax = particles.Count; i < imax; ++i)
        {
            ParticleSystem item = particles[i];
            item.gameObject.SetActiveSafe(false);
        }

        UILabel missionBossDescription = texture[0].gameObject.transform.parent.GetComponentInChildren<UILabel>();
        if (missionBossDescription != null)
        {
            missionBossDescription.gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// 购买副本次数
    /// </summary>
    /// <param name="buyBtn">true:在副本界面点击的购买按钮</param>
    /// <param name="onFinsh"></param>
    void buyCaveTimes(bool buyBtn, System.Action onFinsh)
    {
        // 获得副本最大次数
        int maxTimes = int.Parse(CommonData.Instance.GetSetting("CaveResetTimes"));
        // Counts resets bought for this stage, not battles. With CaveResetTimes at 3 and 3 resets
        // used, the player is refused.
        int useTimes = CommonData.Instance.getCaveDailyResetCount(stageId);
        if (useTimes >= maxTimes)
        {
            // vip购买
            if (!Singleton<MainPlayer>.Instance.IsMaxVIPService("CaveTimes"))
            {// 提示VIP不足 设置于vip.xlsx中
                // A player who has not reached the top VIP tier for this service gets the VIP
                // dialog; otherwise the fixed limit message below is shown.
                Singleton<CUIManager>.Instance.ShowVIPDialog("CaveTimes");
                return;
            }

            // 已达到免费重置上限
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, "[FF0000]" + Localization.Get("UI10010"));
            return;
        }

        int cost = int.Parse(CommonData.Instance.GetSetting("CaveResetCost"));
        // Arguments in order: the gem cost, the used count after a green colour tag, and the
        // maximum followed by the tag that closes the colour.
        string title = string.Format(Localization.Get("UI20020"), cost.ToString(), Singleton<CUIManager>.Instance.greenlb + useTimes.ToString(), maxTimes.ToString() + "[-]");

        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, title, new EventDelegate(() =>
        {
            // Checked only after the player confirms; with too few gems the no-gem dialog opens
            // and no request is sent.
            if (Singleton<MainPlayer>.Instance.Gem < cost)
            {
                Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                return;
            }

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("stageID", stageId);

            // The request body is a JSON object with stageID; all local updates wait for the
            // server reply.
            CUIWebService.RequestWithConnectUI("fighting/buycavetimes", MiniJSON.Json.Serialize(param), true, true, delegate(CWebServiceResult result)
            {
                // On a server error only the message is shown, and gems and counts stay unchanged.
                if (result.jsonValue.Get<int>("errorcode") > 0) // 失败
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                // Gems are taken from the server reply. The local use count is then reset, so
                // RefreshPlayTimes shows the full allowance again.
                Singleton<MainPlayer>.Instance.Gem = result.jsonValue.Get<uint>("gem");//更新钻石数量
                CommonData.Instance.resetCaveUseCount(stageId);//客户端数据
                RefreshPlayTimes();
                Singleton<MainPlayer>.Instance.fnUpdateUI();

                //任务记录
                if (BattleInfo.getLevelBattleType(stageId) == Game.BattleType.Cave)
                {
                    // Records quest type 38 twice, once with ID 0 and once with this stage's ID;
                    // this happens only for cave stages.
                    Singleton<MainPlayer>.Instance.QuestAddRecord(38, 0, 1);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(38, stageId, 1);

                    Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eCave);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);

                }

                // 刷新节日副本提示
                Singleton<CUIManager>.Instance.UpdateOneTypeHint(UpdateHintType.eFestival);

                //新手用回调
                if (onFinsh != null)
                    onFinsh();


            }, null);

        }), null);
    }

    /// <summary>
    /// Works out the maximum and used counts from the stage's battle type. Any other battle type
    /// leaves both at 0, so canplay ends up false.
    /// </summary>
    void RefreshPlayTimes()
    {
        int maxTimes = 0;
        int useTimes = 0;
        Game.BattleType type = BattleInfo.getLevelBattleType(stageId);
        if (type == Game.BattleType.Cave)
        {
            maxTimes = CommonData.Instance.getCaveMaxCount(stageId);
            useTimes = CommonData.Instance.getCaveUseCount(stageId, LevelList.Count);
        }
        else if (type == Game.BattleType.Festival)
        {
            maxTimes = CommonData.Instance.getFestivalMaxCount(stageId);

            // 最大次数为0，说明并没有做限制
            if (maxTimes == 0)
            {
                Timescount.gameObject.SetActiveSafe(false);
                BuyTimesBtn.gameObject.SetActiveSafe(false);
                staminaCost.transform.parent.gameObject.SetActiveSafe(true);
                canplay = true;
                maxTimes = 999;
                return;

            }
            else
            {
                useTimes = CommonData.Instance.getCaveUseCount(stageId, LevelList.Count);
            }
        }
        else if (type == Game.BattleType.Fetter)
        {
            // 纹章副本次数
            maxTimes = int.Parse(CommonData.Instance.GetSetting("FetterStageCount"));
            useTimes = CommonData.Instance.getFetterUseCount(0);
        }

        // Example: maximum 5 and 3 used gives canplay true and shows 2 plays left.
        canplay = (maxTimes - useTimes) > 0;
        if (canplay)
        {
            Timescount.text = Localization.Get("UI20004") + Singleton<CUIManager>.Instance.greenlb + (maxTimes - useTimes).ToString();
            // The normal layout shows the stamina row; the active layout instead moves the counter
            // to timesPos.
            if (!isActive)
            {
                staminaCost.transform.parent.gameObject.SetActiveSafe(true);
            }
            else
            {
                timesObject.transform.position = timesPos.transform.position;
            }
            BuyTimesBtn.gameObject.SetActiveSafe(false);
        }
        else
        {
            Timescount.text = Singleton<CUIManager>.Instance.redlb + Localization.Get("UI1014");
            staminaCost.transform.parent.gameObject.SetActiveSafe(false);
            // With no plays left, the stamina row is hidden and the buy button is shown for every
            // type except Fetter.
            BuyTimesBtn.gameObject.SetActiveSafe(type != Game.BattleType.Fetter);
        }
    }
}
