/*
 * Drives the expedition map window: the player's expedition record, divided by three, picks one of
 * up to four stage-group prefabs, and the remainder picks which stage in that group is cleared,
 * current or locked. Initialize compares the record with the manager's stored old record to choose
 * one of three paths: a plain redraw, an animated advance within a group, or a slide from the
 * previous group's prefab to the next. It then wires the buttons. Init loads the prefabs under the
 * scroll panel, and setStage and setPreStage set each stage's door animation, effects and rock
 * animation, sharing the onNext callback that chains the animation steps. RestCount asks the
 * server for a reset, reloads the manager's data and redraws the map through Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIExpedition : CUIWindow
{
    public UIPanel scrollpanel;
    public UIPanel otherpanel;
    public UIButton RestartBtn;
    public UIButton RuluBtn;
    public UIButton ShopBtn;
    public UILabel resetCount;
    public UIWidget uiContainer;
    public UIScrollBar BGBar;
    public UIScrollBar tmpBar;
    public UIPanel scroll;
    public UIPanel BGP;
    public GameObject LevelStartSfx;
    public GameObject LevelEndSfx;
    public GameObject CpStartSfx;
    public GameObject CpEndSfx;
    /// <summary>
    /// Particle systems that onOpenSubWindow deactivated, kept so that onCloseSubWindow reactivates
    /// exactly those and no others.
    /// </summary>
    private List<ParticleSystem> particleList = new List<ParticleSystem>();
    /// <summary>
    /// Mesh renderers that onOpenSubWindow disabled, kept so that onCloseSubWindow re-enables only
    /// them.
    /// </summary>
    private List<MeshRenderer> m_meshList = new List<MeshRenderer>();
    /// <summary>
    /// The current stage, the one at index record % 3, as last set by setStage; the onNext closures
    /// read this field rather than a captured local, so they act on whichever stage setStage
    /// handled last.
    /// </summary>
    ExpeditionStage temp;
    string clear = "ID_infDungeon_door01_stay_w";
    string open = "ID_infDungeon_door01_direct";
    string close = "ID_infDungeon_door01_direct_w";
    string cpclear = "ID_infDungeon_door02_stay_w";
    string cpopen = "ID_infDungeon_door02_direct";
    string cpstop = "ID_infDungeon_door02_stop";
    string cpclose = "ID_infDungeon_door02_direct_w";
    /// <summary>
    /// Format strings for each stage's rock animation clips, filled with the group index and the
    /// one-based stage position; group 2, stage index 0 gives UIexpedition02_1_start and
    /// UIexpedition02_1_end.
    /// </summary>
    string rockPlay = "UIexpedition0{0}_{1}_start";
    string rockStop = "UIexpedition0{0}_{1}_end";
    /// <summary>
    /// Local offset given to every effect spawned on a door animation object.
    /// </summary>
    Vector3 v1 = new Vector3(0, 0, 1);
    /// <summary>
    /// Prefab path prefix; the group index is appended, so group 2 loads Expedition_02.
    /// </summary>
    string path = "UILocal/Prefabs/Expedition/Expedition_0";
    /// <summary>
    /// The new group starts 950 units to the right of centre before sliding in, and the old group
    /// slides out to 950 units left.
    /// </summary>
    Vector3 rv = new Vector3(950, 0);
    Vector3 lv = new Vector3(-950, 0);
    /// <summary>
    /// Group prefab instance for the current record; preStage holds either the previous group
    /// during a slide or the final group drawn fully cleared.
    /// </summary>
    public GameObject Stage;
    GameObject preStage;
    /// <summary>
    /// Deferred next animation step; Init and setStage overwrite it, and rock animation callbacks
    /// invoke it when they finish.
    /// </summary>
    Action onNext;

    // Use this for initialization
    public override void Initialize()
    {
        // Panel order: scrollpanel and BGP share the window depth, and both the scrolling map and
        // the other controls sit one above it.
        UIPanel panel = this.GetComponent<UIPanel>();
        scrollpanel.depth = panel.depth;
        otherpanel.depth = panel.depth + 1;
        scroll.depth = scrollpanel.depth + 1;
        BGP.depth = scrollpanel.depth;
        scroll.transform.position = Vector3.zero;
        BGP.transform.position = Vector3.zero;
        Singleton<CUIManager>.Instance.SetSoftClipSfx(BGP, this, true, scroll);
		// The record has moved past the value stored at the last visit, so the progress is
		// animated instead of just redrawn.
		if(Singleton<MainPlayer>.Instance.ExpeditionRecord > Singleton<MainPlayer>.Instance.expeditionManager.oldRecord)
        {
            Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_UIExpedition_NextLevel", 0);
            // A change in record / 3 means a new group of three stages was entered; going from 5
            // to 6 gives 1 versus 2, so the next group slides in unless the record equals the
            // configured maximum. Within one group, such as going from 4 to 5, the same prefab is
            // animated in place.
            if (Singleton<MainPlayer>.Instance.ExpeditionRecord / 3 != Singleton<MainPlayer>.Instance.expeditionManager.oldRecord / 3&& Singleton<MainPlayer>.Instance.ExpeditionRecord!= int.Parse(CommonData.Instance.GetSetting("ExpeditionMaxLevel")))
            {
                //条件达成要制作新的地图
                Init(true, false);
            }
            else
            {
                Init(false, true);
            }
            // Stored only after Init, so the next opening compares against the new record and
            // plays no advance animation again.
            Singleton<MainPlayer>.Instance.expeditionManager.oldRecord = Singleton<MainPlayer>.Instance.ExpeditionRecord;
        }
        else
        {
            Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_UIExpedition_Open", 0);
            Init();
        }
        
        ShopBtn.onClick.Clear();
        // Cleared before adding, so this button carries only the one handler that opens shop 5;
        // the two buttons below are added to without clearing.
        ShopBtn.onClick.Add(new EventDelegate( ()=> OnShopClick(5)));
        RuluBtn.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Expedition/UIExpeditionRulu");
        }));
        RestartBtn.onClick.Add(new EventDelegate(() =>
        {
            Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_UIExpedition_Check", 0);
            // Remaining resets are the VIP allowance minus the resets already used; at zero or
            // below, the VIP dialog is shown instead of the confirmation.
            if (Singleton<MainPlayer>.Instance.GetVIPService<int>("ResetExpeditionCount") - Singleton<MainPlayer>.Instance.ResetExpeditionCount <= 0)
            {
                Singleton<CUIManager>.Instance.ShowVIPDialog("ResetExpeditionCount");
            }
            else
            {
                // Confirmation dialog; its confirm delegate calls RestCount, which checks the
                // allowance again before sending anything.
                var dialog = Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI130023"), new EventDelegate(() =>
                {
                    RestCount();
                }), null, null).GetComponent<CUIWindow>();
            }
        }));

        // When a sub-window of this one is destroyed, the expedition and explore hints and the
        // remaining-reset label are refreshed.
        onSubDestroy.Add(()=> 
        {
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExpedition);
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
            setCount();
        });
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/Expedition/UIExpedition";
    }
    public override bool OnUndo()
    {
        // BGP anchors switch to updating on enable before the window closes. Every particle system
        // and mesh renderer under the window is then deactivated so the 3D effects stop drawing.
        BGP.updateAnchors = UIRect.AnchorUpdate.OnEnable;
        OnClose();
        List<ParticleSystem> templist = new List<ParticleSystem>();
        this.GetComponentsInChildren<ParticleSystem>(templist);
        for (int i = 0, imax = templist.Count; i < imax; i++)
        {
            templist[i].gameObject.SetActiveSafe(false);
        }
        List<MeshRenderer> templist2 = new List<MeshRenderer>();
        this.GetComponentsInChildren<MeshRenderer>(templist2);
        for (int i = 0, imax = templist2.Count; i < imax; i++)
        {
            MeshRenderer data = templist2[i];
            data.gameObject.SetActiveSafe(false);
        }        
        return true;
    }

    /// <summary>
    /// Builds the map for the current record. hasOld slides from the previous group to the new one.
    /// doNext, used without hasOld, plays the just-cleared stage's rock animation and then opens
    /// the current door. With both false, the state is drawn directly.
    /// </summary>
    public void Init(bool hasOld = false, bool doNext = false)
    {
        // Group index capped at 3, so only prefabs 0 to 3 are ever loaded: record 7 gives group 2,
        // and record 12 gives 4, which is capped to 3.
        int r = Singleton<MainPlayer>.Instance.ExpeditionRecord / 3;
        r = r < 4 ? r : 3;
            if (hasOld)
            {
                // The background starts at the previous group's quarter, 0.25 for group 2, and
                // setBGValue advances it during the slide. Here r is at least 1, because the group
                // index has just increased.
                BGBar.value = ((r - 1) * 0.25f);
                var tempStage = Resources.Load(path + r);
                if (tempStage != null)
                {
                    Stage = NGUITools.AddChild(scroll.gameObject, tempStage as GameObject);
                    // The new group waits offscreen on the right until onNext slides it in.
                    Stage.transform.localPosition = rv;
                }

                var tempStage2 = Resources.Load(path + (r - 1));
                if (tempStage2 != null)
                {
                    preStage = NGUITools.AddChild(scroll.gameObject, tempStage2 as GameObject);
                    // setPreStage draws the old group fully cleared; when a Level stage's rock
                    // animation ends it calls onNext, which is assigned just below.
                    setPreStage(r - 1);
                }

                // Slide step: over 0.7 s the new group moves to the centre while the old one moves
                // left. Only when the new group arrives is setStage run on it with doNext false,
                // so its current door opens at once.
                onNext = () =>
                {
                    TweenPosition tp = TweenPosition.Begin(Stage, 0.7f, Vector3.zero);
                    tp.onUpdate = setBGValue;
                    tp.onFinished.Add(new EventDelegate(() =>
                       {
                           setStage(r, false);
                       }));

                    TweenPosition tp1 = TweenPosition.Begin(preStage, 0.7f, lv);
                    tp1.onFinished.Add(new EventDelegate(() =>
                    {
                        // Once it is off screen, the old group is released and destroyed.
                        MRelease.ClearAllObjectPoint(preStage);
                        Destroy(preStage);
                    }));
                };
            }
            else
            {
                // No slide: the background is set straight to the group's quarter, 0.5 for group
                // 2.
                BGBar.value = r * 0.25f;
                // At the maximum record, the group is loaded as preStage and drawn fully cleared,
                // so no stage is current or clickable.
                if (Singleton<MainPlayer>.Instance.ExpeditionRecord != int.Parse(CommonData.Instance.GetSetting("ExpeditionMaxLevel")))
                {
                    var tempStage = Resources.Load(path + r);
                    if (tempStage != null)
                    {
                        Stage = NGUITools.AddChild(scroll.gameObject, tempStage as GameObject);
                        setStage(r, doNext);
                    }
                }
                else
                {
                    var tempStage = Resources.Load(path + r);
                    if (tempStage != null)
                    {
                        preStage = NGUITools.AddChild(scroll.gameObject, tempStage as GameObject);
                        setPreStage(r);
                    }
                }
            }
			// Clip and mesh setup run after the prefabs are added, so they cover the new children.
			Singleton<CUIManager>.Instance.SetSoftClipSfx(scroll, this, true);
            StartCoroutine(SetMesh(scroll));
            setCount();        
    }
    /// <summary>
    /// Sets every stage of the group from lv = record % 3: stages before lv are cleared, lv is
    /// current and stages after it are locked. With record 7 (group 2, lv 1), index 0 is cleared, 1
    /// is current and 2 is locked, taking level IDs exLevel[6], [7] and [8]. Each stage's uiLevel
    /// is also bound to this window and to onCloseSubWindow.
    /// </summary>
    void setStage(int r ,bool doNext=false)
    {
        if (Stage != null)
        {
            List<ExpeditionStage> templist = new List<ExpeditionStage>();
            Stage.GetComponentsInChildren<ExpeditionStage>(templist);
            for (int i = 0; i < templist.Count; i++)
            { //初始化
                // Reset step: the collider is turned off and all effect objects hidden, so the
                // branches below turn on only what each state needs; only the current stage's
                // collider is enabled again, inside onNext.
                templist[i].GetComponent<Collider>().enabled = false;
                if (templist[i].SFX != null)
                {
                    templist[i].SFX.SetActiveSafe(false);
                }
                if (templist[i].LoopSFX != null)
                {
                    templist[i].LoopSFX.SetActiveSafe(false);
                }
                if (templist[i].OpenSFX != null)
                {
                    templist[i].OpenSFX.SetActiveSafe(false);
                }
                if (templist[i].StartSFX != null)
                {
                    templist[i].StartSFX.SetActiveSafe(false);
                }
                if (templist[i].CloseSFX != null)
                {
                    templist[i].CloseSFX.SetActiveSafe(false);
                }
                if (templist[i].ClearSprite != null)
                {
                    templist[i].ClearSprite.SetActiveSafe(false);
                }
                var lv = Singleton<MainPlayer>.Instance.ExpeditionRecord % 3;
				// exLevel holds three entries per group, so index r * 3 + i must exist for every
				// stage in the prefab.
				templist[i].uiLevel.LevelID = Singleton<MainPlayer>.Instance.expeditionManager.exLevel[r * 3 + i];
                templist[i].uiLevel.ui = this;
                templist[i].uiLevel.action = onCloseSubWindow;
                string rockplay = string.Format(rockPlay, r, i+1);
                string rockstop = string.Format(rockStop, r, i+1);
                switch (templist[i].type)
                {
                    case LevelType.Level:
                        
                        // Cleared stage: open-door pose, an end effect created once and reused on
                        // later calls, and the clear sprite shown.
                        if (lv > i)
                        {//普通过后的门开了的状态
                            templist[i].ani.Play(clear);//开门状态
                            if (templist[i].CloseSFX == null)
                            {
                                var closesfx = NGUITools.AddChild(templist[i].ani.gameObject, LevelEndSfx);
                                closesfx.transform.localPosition = v1;
                                templist[i].CloseSFX = closesfx;
                                setParticlt(closesfx, templist[i].GetComponent<UISprite>());
                            }
                            else
                            {
                                templist[i].CloseSFX.SetActiveSafe(true);
                            }
                            templist[i].ClearSprite.SetActiveSafe(true);
                            // The stage cleared just before this visit plays its rock animation in
                            // full, and its end calls onNext. The current stage's branch assigns
                            // onNext later in this same loop, and the null check runs only when
                            // the clip ends. Other cleared stages jump the clip to its end.
                            if (lv - 1 == i && doNext)
                            {//判断上一关是否为刚刚打过的关卡
                                if (templist[i].RockAni != null && templist[i].RockAni.GetClip(rockplay) != null)
                                {
                                    StartCoroutine(templist[i].RockAni.PlayWithOptions(rockplay, () =>
                                    {
                                        if (onNext != null)
                                        {
                                            onNext();
                                        }
                                    }));
                                }
                            }
                            else
                            {//都关了的状态
                                if (templist[i].RockAni != null && templist[i].RockAni.GetClip(rockplay) != null)
                                {
                                    // A normalizedTime of 1 starts the clip at its end, so it
                                    // shows the final pose without the motion.
                                    templist[i].RockAni[rockplay].normalizedTime = 1;
                                    templist[i].RockAni.Play(rockplay);
                                }

                            }
                        }
                        // Locked stage: a start effect whose particle shows the stage's
                        // starTexture, with the rock clip held at its end pose.
                        if (lv < i)
                        {
                            templist[i].ani.Play(clear);//u锁门状态
                            if (templist[i].StartSFX == null)
                            {
                                var startsfx = NGUITools.AddChild(templist[i].ani.gameObject, LevelStartSfx);
                                startsfx.transform.localPosition = v1;
                                templist[i].StartSFX = startsfx;
                                setParticlt(startsfx, templist[i].GetComponent<UISprite>());
                                // The particle that shows the texture is found by a path inside
                                // the effect prefab; the path differs between Level and CP
                                // effects.
                                templist[i].Parttexture = startsfx.transform.FindChild("01/sword_154").GetComponent<ParticleSystem>();
                                templist[i].Parttexture.renderer.material.mainTexture = templist[i].starTexture;
                            }
                            else
                            {
                                templist[i].StartSFX.SetActiveSafe(true);
                            }
                            if (templist[i].RockAni != null)
                            {
                                templist[i].RockAni.Play(rockstop);
                            }
                        }
                        // Current stage: the loop effect prefab is loaded once per stage, and its
                        // open and loop children are cached. The whole effect stays hidden until
                        // onNext shows it.
                        if (lv == i)
                        {
                            if (templist[i].SFX == null)
                            {
                                var sfx = NGUITools.AddChild(templist[i].ani.gameObject, Resources.Load("UILocal/Prefabs/Expedition/sfx_Loop_Level") as GameObject);
                                sfx.transform.localPosition = v1;
                                templist[i].SFX = sfx;
                                setParticlt(sfx, templist[i].GetComponent<UISprite>());
                                templist[i].OpenSFX = sfx.transform.FindChild("open_01").gameObject;
                                templist[i].LoopSFX = sfx.transform.FindChild("01").gameObject;
                                templist[i].Parttexture = sfx.transform.FindChild("01/sword_154").GetComponent<ParticleSystem>();
                                templist[i].Parttexture.renderer.material.mainTexture = templist[i].starTexture;
                                templist[i].OpenSFX.SetActiveSafe(true);
                                templist[i].SFX.SetActiveSafe(false);
                            }
                            else
                            {
                                templist[i].SFX.SetActiveSafe(true);
                                templist[i].LoopSFX.SetActiveSafe(true);
                                templist[i].OpenSFX.SetActiveSafe(true);
                            }
                            
                            temp = templist[i];
                            if (templist[i].RockAni != null)
                            {
                                templist[i].RockAni.Play(rockstop);
                            }
                            // Opening step: the door clip plays, then the collider is enabled so
                            // the stage can be clicked, the open effect is hidden after 0.5 s and
                            // particle start delays are zeroed. It reads the temp field, not
                            // templist[i].
                            onNext = () =>
                            {
                                StartCoroutine(temp.ani.PlayWithOptions(clear, () =>
                                {
                                    temp.GetComponent<Collider>().enabled = true;
                                    StartCoroutine(closeOpenSFX(temp));
                                    if (temp.LoopSFX != null)
                                    {
                                        List<ParticleSystem> particles = new List<ParticleSystem>();
                                        temp.LoopSFX.GetComponentsInChildren<ParticleSystem>(particles);
                                        for (int j = 0, jmax = particles.Count; j < jmax; j++)
                                        {
                                            particles[j].startDelay = 0;
                                        }
                                    }                                    
                                }));
                                temp.SFX.SetActiveSafe(true);
                            };
                            // Without doNext the door opens now; with doNext it waits for the
                            // previous stage's rock animation to call onNext.
                            if (!doNext)
                            {
                                onNext();
                            }
                        }                        
                        break;
                    case LevelType.CP:
                        // CP stages go through the same three states as Level stages, using the CP
                        // effect prefabs and the cpstop pose instead of clear.
                        if (lv > i)
                        {
                            if (templist[i].CloseSFX == null)
                            {
                                var closesfx = NGUITools.AddChild(templist[i].ani.gameObject, CpEndSfx);
                                closesfx.transform.localPosition = v1;
                                templist[i].CloseSFX = closesfx;
                                setParticlt(closesfx, templist[i].GetComponent<UISprite>());
                            }
                            else
                            {
                                templist[i].CloseSFX.SetActiveSafe(true);
                            }
                            templist[i].ClearSprite.SetActiveSafe(true);
                            templist[i].ani.Play(cpstop);//开门状态                            
                            if (lv - 1 == i && doNext)
                            {
                                if (templist[i].RockAni != null && templist[i].RockAni.GetClip(rockplay) != null)
                                {
                                    StartCoroutine(templist[i].RockAni.PlayWithOptions(rockplay, () =>
                                    {
                                        if (onNext != null)
                                        {
                                            onNext();
                                        }
                                    }));
                                }
                            }
                            else
                            {
                                if (templist[i].RockAni != null && templist[i].RockAni.GetClip(rockplay) != null)
                                {
                                    templist[i].RockAni[rockplay].normalizedTime = 1;
                                    templist[i].RockAni.Play(rockplay);
                                }

                            }
                        }
                        if (lv < i)
                        {
                            if (templist[i].StartSFX == null)
                            {
                                var startsfx = NGUITools.AddChild(templist[i].ani.gameObject, CpStartSfx);
                                startsfx.transform.localPosition = v1;
                                templist[i].StartSFX = startsfx;
                                setParticlt(startsfx, templist[i].GetComponent<UISprite>());

                                templist[i].Parttexture = startsfx.transform.FindChild("Center/light_01/sword_157").GetComponent<ParticleSystem>();
                                templist[i].Parttexture.renderer.material.mainTexture = templist[i].starTexture;
                            }
                            else
                            {
                                templist[i].StartSFX.SetActiveSafe(true);
                            }
                            templist[i].ani.Play(cpstop);
                            if (templist[i].RockAni != null)
                            {
                                templist[i].RockAni.Play(rockstop);
                            }
                        }
                        if (lv == i)
                        {
                            if (templist[i].SFX == null)
                            {
                                var sfx = NGUITools.AddChild(templist[i].ani.gameObject, Resources.Load("UILocal/Prefabs/Expedition/sfx_Loop_Cp") as GameObject);
                                sfx.transform.localPosition = v1;
                                templist[i].SFX = sfx;
                                setParticlt(sfx, templist[i].GetComponent<UISprite>());
                                templist[i].OpenSFX = sfx.transform.FindChild("Center/CC_02").gameObject;
                                templist[i].LoopSFX = sfx.transform.FindChild("Center/light_01").gameObject;
                                templist[i].OpenSFX.SetActiveSafe(true);
                                templist[i].Parttexture = sfx.transform.FindChild("Center/light_01/sword_157").GetComponent<ParticleSystem>();
                                templist[i].Parttexture.renderer.material.mainTexture = templist[i].starTexture;
                                templist[i].SFX.SetActiveSafe(false);
                            }
                            else
                            {
                                templist[i].SFX.SetActiveSafe(true);
                                templist[i].LoopSFX.SetActiveSafe(true);
                                templist[i].OpenSFX.SetActiveSafe(true);
                            }
                            
                            temp = templist[i];
                            if (templist[i].RockAni != null)
                            {
                                templist[i].RockAni.Play(rockstop);
                            }
                            onNext = () =>
                            {
                                // The CP door plays cpopen once, then holds on cpclear.
                                StartCoroutine(temp.ani.PlayWithOptions(cpopen, () =>
                                {
                                    temp.ani.Play(cpclear);
                                    temp.GetComponent<Collider>().enabled = true;
                                    StartCoroutine(closeOpenSFX(temp));
                                    List<ParticleSystem> particles = new List<ParticleSystem>();
                                    temp.LoopSFX.GetComponentsInChildren<ParticleSystem>(particles);
                                    for (int j = 0, jmax = particles.Count; j < jmax; j++)
                                    {
                                        particles[j].startDelay = 0;
                                    }
                                }));
                                temp.SFX.SetActiveSafe(true);
                            };
                            if (!doNext)
                            {
                                onNext();
                            }
                        }                        
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Draws a group with every stage cleared; Init uses it for the previous group during a slide
    /// and for the final group at the maximum record. CP stages jump their rock clip to its end.
    /// </summary>
    void setPreStage(int r)
    {
        if (preStage != null)
        {
            List<ExpeditionStage> templist = new List<ExpeditionStage>();
            preStage.GetComponentsInChildren<ExpeditionStage>(templist);
            for (int i = 0; i < templist.Count; i++)
            { //初始化
                templist[i].GetComponent<Collider>().enabled = false;

                string rockplay = string.Format(rockPlay, r, i+1);
                string rockstop = string.Format(rockStop, r, i+1);
                switch (templist[i].type)
                {
                    case LevelType.CP:
                        templist[i].ani.Play(cpstop);
                        if (templist[i].CloseSFX == null)
                        {
                            var closesfx = NGUITools.AddChild(templist[i].ani.gameObject, CpEndSfx);
                            closesfx.transform.localPosition = v1;
                            templist[i].CloseSFX = closesfx;
                            setParticlt(closesfx, templist[i].GetComponent<UISprite>());
                        }
                        else
                        {
                            templist[i].CloseSFX.SetActiveSafe(true);
                        }
                        templist[i].ClearSprite.SetActiveSafe(true);
                        if (templist[i].RockAni != null && templist[i].RockAni.GetClip(rockplay) != null)
                        {
                            templist[i].RockAni[rockplay].normalizedTime = 1;
                            templist[i].RockAni.Play(rockplay);
                        }
                        break;
                    case LevelType.Level:
                        templist[i].ani.Play(clear);//开门状态
                        if (templist[i].CloseSFX == null)
                        {
                            var closesfx = NGUITools.AddChild(templist[i].ani.gameObject, LevelEndSfx);
                            closesfx.transform.localPosition = v1;
                            templist[i].CloseSFX = closesfx;
                            setParticlt(closesfx, templist[i].GetComponent<UISprite>());
                        }
                        else
                        {
                            templist[i].CloseSFX.SetActiveSafe(true);
                        }
                        templist[i].ClearSprite.SetActiveSafe(true);
                        if (templist[i].RockAni != null)
                        {
                            // Each Level stage with a rock animation plays its start clip from the
                            // beginning and calls onNext when it ends; during a slide this starts
                            // the move to the next group.
                            StartCoroutine(templist[i].RockAni.PlayWithOptions(rockplay, () =>
                            {
                                if (onNext != null)
                                {
                                    onNext();
                                }
                            }));
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Hides this window before opening the shop and passes the shop number to UIShop.Init; if no
    /// window is returned, nothing more happens.
    /// </summary>
    private void OnShopClick(int ShopNum)
    {
        Hide();
        Debug.Log("Open Shop = " + ShopNum);
        var newWindow = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, false, false);
        if (newWindow != null)
        {
            UIShop tmp = newWindow.GetComponent<UIShop>();
            tmp.Init(ShopNum);
        }
    }

    /// <summary>
    /// Resets the expedition through the server, sending the number this reset will be, for example
    /// 2 when one reset has been used. On success, the server's level list, difficulty and optional
    /// force and power values replace the manager's. The record returns to 0 and the used count
    /// rises by one. Both group objects are then destroyed before Init draws group 0.
    /// </summary>
    void RestCount()
    {
        if (Singleton<MainPlayer>.Instance.GetVIPService<int>("ResetExpeditionCount") - Singleton<MainPlayer>.Instance.ResetExpeditionCount > 0)
        {
            Dictionary<string, string> jsonObj = new Dictionary<string, string>();
            jsonObj.Add("count", (Singleton<MainPlayer>.Instance.ResetExpeditionCount + 1).ToString());
            CUIWebService.RequestWithConnectUI("fighting/resetexpeditioncount", MiniJSON.Json.Serialize(jsonObj), connect: true, callback: result =>
            {
                // A positive errorcode stops here with the server's message and leaves local state
                // untouched.
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                var data = result.jsonValue.GetMap();
                // An empty map skips the level data; a non-empty one must contain ExpeditionLevel
                // and ExpeditionDifficulty.
                if (data.Count > 0)
                {
                    Singleton<MainPlayer>.Instance.expeditionManager.exLevel.Clear();
                    var tempLevel = data["ExpeditionLevel"] as List<object>;
                    for (int i = 0, imax = tempLevel.Count; i < imax; i++)
                    {
                        var t = tempLevel[i];
                        Singleton<MainPlayer>.Instance.expeditionManager.exLevel.Add(System.Convert.ToInt32(t));
                    }
                    Singleton<MainPlayer>.Instance.expeditionManager.exDifficulty = System.Convert.ToInt32(data["ExpeditionDifficulty"]);
                }
                // Force, FirstLevelPower and PowerAdd replace the stored values only when their
                // keys are present.
                if (data.ContainsKey("Force"))
                {
                    Singleton<MainPlayer>.Instance.expeditionManager.exForce.Clear();
                    var tempForce = data["Force"] as List<object>;
                    for (int i = 0, imax = tempForce.Count; i < imax; i++)
                    {
                        var t = tempForce[i];
                        Singleton<MainPlayer>.Instance.expeditionManager.exForce.Add(System.Convert.ToInt32(t));
                    }
                }
                if (data.ContainsKey("FirstLevelPower"))
                {
                    Singleton<MainPlayer>.Instance.expeditionManager.powerBase = Convert.ToInt32(data["FirstLevelPower"]);
                }
                if (data.ContainsKey("PowerAdd"))
                {
                    Singleton<MainPlayer>.Instance.expeditionManager.powerAdd = Convert.ToInt32(data["PowerAdd"]);
                }

                // Local state is reset only after a successful response; the hero dictionary and
                // the mercenary start empty for the new run.
                Singleton<MainPlayer>.Instance.ExpeditionRecord = 0;
                Singleton<MainPlayer>.Instance.ResetExpeditionCount += 1;
                Singleton<MainPlayer>.Instance.expeditionManager.exHeroDict.Clear();
                Singleton<MainPlayer>.Instance.expeditionManager.exmercenary = new ExpeditionMercenary();
                // Old group objects are destroyed first, because Init adds a new set of prefabs
                // under the scroll panel.
                if (Stage != null)
                {
                    Destroy(Stage);
                }
                if (preStage != null)
                {
                    Destroy(preStage);
                }
                Init();
                
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExpedition);
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
            });
        }
        else
        {
            // The allowance ran out between the dialog and the confirmation, so only a message is
            // shown and no request is sent.
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI1014"));
        }
    }

    /// <summary>
    /// Reverses onOpenSubWindow: it re-enables only the recorded renderers, reactivates only the
    /// recorded particle objects, then forgets them all. setStage assigns this method to each
    /// stage's uiLevel.action.
    /// </summary>
    void onCloseSubWindow()
    {
        for (int i = 0, imax = m_meshList.Count; i < imax; i++)
        {
            m_meshList[i].enabled = true;
        }
        m_meshList.Clear();

        for (int i = 0, imax = particleList.Count; i < imax; i++)
        {
            particleList[i].gameObject.SetActiveSafe(true);
        }
        particleList.Clear();
    }

    /// <summary>
    /// Hides the window's 3D content while a sub-window is shown: active mesh renderers are
    /// disabled, active particle objects are deactivated, and each is recorded. Objects that are
    /// already inactive are skipped, so onCloseSubWindow does not turn them on.
    /// </summary>
    void onOpenSubWindow()
    {
        m_meshList.Clear();
        List<MeshRenderer> templist = new List<MeshRenderer>();
        this.GetComponentsInChildren<MeshRenderer>(templist);
        for (int i = 0, imax = templist.Count; i < imax; i++)
        {
            MeshRenderer data = templist[i];
            if (data.gameObject.activeInHierarchy)
            {
                data.enabled = false;
                m_meshList.Add(data);
            }
        }

        particleList.Clear();
        List<ParticleSystem> templist2 = new List<ParticleSystem>();
        this.gameObject.GetComponentsInChildren<ParticleSystem>(templist2);
        for (int i = 0, imax = templist2.Count; i < imax; i++)
        {
            ParticleSystem data = templist2[i];
            if (data.gameObject.activeInHierarchy)
            {
                data.gameObject.SetActiveSafe(false);
                particleList.Add(data);
            }
        }
    }
    //背景图片
    void setBGValue()
    {
        // Called on each update of the 0.7 s slide tween, so the total advance depends on how many
        // frames the tween spans, not on a fixed quarter step.
        float tempValue = 0.0065f;
        BGBar.value += tempValue;
    }
    
    /// <summary>
    /// Lets the open effect play for half a second after the door clip finishes, then hides it.
    /// </summary>
    IEnumerator closeOpenSFX(ExpeditionStage temp)
    {
        yield return new WaitForSeconds(0.5f);
        temp.OpenSFX.gameObject.SetActiveSafe(false);
    }

    /// <summary>
    /// Enables the spring panel at the end of the frame rather than at once.
    /// </summary>
    IEnumerator Spring(SpringPanel temp)
    {
        yield return new WaitForEndOfFrame();
        temp.enabled = true;
    }
    /// <summary>
    /// Gives every mesh under the panel the screen-cutoff shader and passes the panel's visible
    /// rectangle as (minX, minY, maxX, maxY). The rectangle is half the view size scaled by the UI
    /// root, offset by the clip centre: a 1000 x 600 view at scale 0.002 with centre 0 gives (-1,
    /// -0.6, 1, 0.6).
    /// </summary>
    IEnumerator SetMesh(UIPanel Panel)
    {
        // Waits for the end of the frame so the newly added prefabs and the panel size are in
        // place before they are read.
        yield return new WaitForEndOfFrame();
        float xf = Panel.GetViewSize().x;
        float yf = Panel.GetViewSize().y;
        xf = Singleton<CUIManager>.Instance.UIRoot.transform.localScale.x * (xf / 2);
        yf = Singleton<CUIManager>.Instance.UIRoot.transform.localScale.y * (yf / 2);
        float vxf = Singleton<CUIManager>.Instance.UIRoot.transform.localScale.x * Panel.baseClipRegion.x;
        float vyf = Singleton<CUIManager>.Instance.UIRoot.transform.localScale.y * Panel.baseClipRegion.y;
        Shader cutoff = Shader.Find("Toon Shader/ScreenCutoff_Toon");
        List<MeshRenderer> meshlist = new List<MeshRenderer>();
        Panel.GetComponentsInChildren<MeshRenderer>(meshlist);
        for (int i = 0, max = meshlist.Count; i < max; i++)
        {            
            MeshRenderer data = meshlist[i];
            // The shader is replaced only when it differs, but the rectangle is set on every mesh
            // each time, because it depends on the current panel.
            if (data.renderer.material.shader.name != "Toon Shader/ScreenCutoff_Toon")
            {
                data.renderer.material.shader = cutoff;
            }
            data.renderer.material.SetVector("_ScreenSize", new Vector4(-xf + vxf, -yf + vyf, xf + vxf, yf + vyf));
        }
    }

    /// <summary>
    /// Binds each SetParticleDepth under a spawned effect to the stage's sprite with depth 1, so
    /// the effect draws relative to that sprite.
    /// </summary>
    void setParticlt(GameObject go,UISprite sp)
    {
        List<SetParticleDepth> templist = new List<SetParticleDepth>();
        go.GetComponentsInChildren<SetParticleDepth>(templist);
        for (int i = 0, imax = templist.Count; i < imax; i++)
        {
            templist[i].sprite = sp;
            templist[i].Depth = 1;
        }
    }

    void setCount()
    {
        // Remaining resets: the VIP allowance minus resets used. Zero or below is drawn in red,
        // and a negative value is shown as it is.
        var result = Singleton<MainPlayer>.Instance.GetVIPService<int>("ResetExpeditionCount") - Singleton<MainPlayer>.Instance.ResetExpeditionCount;
        var color = Singleton<CUIManager>.Instance.greenlb;
        if (result <= 0)
        {
            color = Singleton<CUIManager>.Instance.redlb;
        }
        // The colour string is placed directly before the number, so only the count takes the
        // colour.
        resetCount.text = Localization.Get("UI130003") + " " + color + result;
    }
}
