/*
 * Shows the end-of-battle result window and then moves on to the lobby scene. Start picks a window
 * by battle kind, from the PVP flag or the level's battle type, and passes a completion callback
 * that stores the window and loads the lobby. The root object survives scene loads, so when any
 * scene other than "BattleReward" finishes loading, OnLevelWasLoaded destroys the stored window,
 * clears the battle info's ClearInfo and returnData, and destroys the root. For the ARAM kinds,
 * two local flags hold back completion until both the player's close and the server reply have
 * arrived, in either order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class BattleRewardPanel : MonoBehaviour {
    public AudioListener m_AudioListener;
    /// <summary>
    /// Set to true only by AsyncNextScene, once its asynchronous load has finished.
    /// </summary>
    bool m_bSceneLoaded = false;
    public UIBackButton BackButton;
    /// <summary>
    /// Window handed to the first completion that passes one; while it is non-null,
    /// OnBattleRewardEnd ignores further calls.
    /// </summary>
    CUIWindow m_uiResult = null;
    void Start () {
        Singleton<BattleInfo>.Instance.BattleRewardEnd = false;
        // Keeps the panel alive through the lobby load so that OnLevelWasLoaded runs in the new
        // scene and can tear everything down.
        DontDestroyOnLoad(transform.root.gameObject);
        Singleton<CUIManager>.Instance.setLobbyLock = null;
        // When no reward is to be shown, the lobby loads at once with a null window.
        if (Singleton<BattleInfo>.Instance.IsShowBattleReward())
        {
            int levelID = Singleton<BattleInfo>.Instance.levelID;
            if (Singleton<BattleInfo>.Instance.IsPVP)
            {
                _showBattlereward(Game.BattleType.PVP, (ui) => { OnBattleRewardEnd(ui); });
            }
            else
            {
                Game.BattleType battleType = BattleInfo.getLevelBattleType(levelID);
              
                _showBattlereward(battleType, (ui) => { OnBattleRewardEnd(ui); });
            }
        }
        else
            OnBattleRewardEnd(null);
        // Back closes the top stacked window unless there is none or it is the level info window;
        // otherwise it finishes with the stored result, which is ignored by the guard once a
        // window has been stored.
        BackButton.onClick = () =>
        {
            if (Singleton<CUIManager>.Instance.LastWindow() != null && Singleton<CUIManager>.Instance.LastPath() != "UILocal/Prefabs/Battle/UILevelInfo")
            {
                Singleton<CUIManager>.Instance.UndoLastWindow();
            }
            else
            {
                OnBattleRewardEnd(m_uiResult);
            }
        };
    }
    /// <summary>
    /// Runs after each scene load while this object persists; the reward scene's own load is
    /// skipped, so cleanup happens on reaching the lobby.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName != "BattleReward")
        {
            if (m_uiResult != null)
                GameObject.Destroy(m_uiResult.gameObject);
            EndScene();
        }
    }
    /// <summary>
    /// Guard against double completion: both ARAM flags, the back button and window callbacks can
    /// all reach here, but only a call made while no window is stored loads the lobby.
    /// </summary>
    void OnBattleRewardEnd(CUIWindow ui)
    {
        if (m_uiResult == null)
        {
            m_uiResult = ui;
            NextScene();
        }
    }
    void NextScene()
    {
        // Synchronous load; the result window stays until OnLevelWasLoaded destroys it.
        Application.LoadLevel("LobbyScene3D");
    }

    /// <summary>
    /// Yields until the lobby has loaded, then sets the loaded flag and calls onFinished if one was
    /// given.
    /// </summary>
    IEnumerator AsyncNextScene(System.Action onFinished)
    {
        var async = Application.LoadLevelAsync("LobbyScene3D");
        yield return async;
        m_bSceneLoaded = true;
        if (onFinished != null)
            onFinished();
    }

    void EndScene()
    {
        // Clears battle data only after the lobby has loaded, since the reward windows are built
        // from it.
        Singleton<BattleInfo>.Instance.ClearInfo.Clear();
        Singleton<BattleInfo>.Instance.returnData.Clear();
        // Destroying the root also destroys this component and triggers OnDestroy.
        GameObject.Destroy(transform.root.gameObject);
    }

    /// <summary>
    /// Opens the result window for battleType and calls onFinished with it when the player is done;
    /// if ShowWindow returns null, onFinished is not called from here.
    /// </summary>
    void _showBattlereward(Game.BattleType battleType, System.Action<CUIWindow> onFinished)
    {

        GameObject uiGameObject = null;
        if (battleType == Game.BattleType.ARAM)
        {
            int showScore = 0;
            if (Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win)
            {
                // The shown score is the change from the player's current points, e.g. _winPoint
                // 1200 and _mypoint 1150 give 50.
                showScore = Singleton<BattleInfo>.Instance._winPoint - Singleton<BattleInfo>.Instance._mypoint;
            }
            else
            {
                showScore = Singleton<BattleInfo>.Instance._losePoint - Singleton<BattleInfo>.Instance._mypoint;
            }
            // connect stays true until the server reply callback runs; closeUI becomes true when
            // the player closes the window; whichever happens second calls onFinished.
            bool connect = true;
            bool closeUI = false;
            string connectLabel = string.Empty;
            if (Singleton<BattleInfo>.Instance._aramType == 1)
            {
                connectLabel = "arena/clearAram";
            }
            else if(Singleton<BattleInfo>.Instance._aramType == 2)
            {
                connectLabel = "arena/clearGuildAram";
            }

            uiGameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIARAMResult");
            if (uiGameObject != null)
            {
                UIARAMResult ui = uiGameObject.GetComponent<UIARAMResult>();
                ui.Init(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win, Singleton<BattleInfo>.Instance._mypoint, showScore, Singleton<BattleInfo>.Instance.aramresult, Singleton<BattleInfo>.Instance.m_playerResult, Singleton<BattleInfo>.Instance.e_playerResult, () =>
                {
                    closeUI = true;
                    if (!connect)
                        onFinished(ui);
                });
                // The server request runs alongside the open window; its callback may come before
                // or after the close.
                Singleton<BattleInfo>.Instance.ClearAram(Singleton<BattleInfo>.Instance.pvptype,ui, () =>
                {
                    connect = false;
                    if (closeUI)
                        onFinished(ui);
                });
            }
        } 
        else if (battleType == Game.BattleType.ARAMStory)
        {
            bool connect = true;
            bool closeUI = false;
            string connectLabel = "fighting/clearinstance";
            uiGameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIARAMResult");
            if (uiGameObject != null)
            {
                UIARAMResult ui = uiGameObject.GetComponent<UIARAMResult>();
                // Story ARAM shows no point change, so both scores are 0.
                ui.Init(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win, 0, 0, Singleton<BattleInfo>.Instance.aramresult, Singleton<BattleInfo>.Instance.m_playerResult, Singleton<BattleInfo>.Instance.e_playerResult, () =>
                {
                    closeUI = true;
                    // If the player closes before the reply, a connect view is shown under
                    // connectLabel and removed in the reply callback, which then finishes.
                    if (connect)
                        Singleton<CUIManager>.Instance.UIConnect(connectLabel);
                    else
                        onFinished(ui);
                });
                // Only a win is sent to the server; on a loss connect is cleared at once, so
                // closing the window finishes directly.
                if (Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win)
                {
                    Singleton<BattleInfo>.Instance.returnDataToServer(() =>
                    {
                        connect = false;
                        Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
                        if (closeUI)
                            onFinished(ui);
                    });
                }
                else
                    connect = false;
            }
        } 
        else
        {
            uiGameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIBattleReward");
            if (uiGameObject != null)
            {
                // Keyed by team slot index and holding only occupied slots, e.g. members in slots
                // 0 and 2 give keys 0 and 2.
                Dictionary<int, Hero> HeroList = new Dictionary<int, Hero>();
                for (int i = 0; i < HeroGroup.GROUP_SIZE; i++)
                {
                    if (Singleton<MainPlayer>.Instance.GetTeamMember(Singleton<BattleInfo>.Instance.teamGroupID, i) != null)
                    {
                        HeroList.Add(i, new Hero(Singleton<MainPlayer>.Instance.GetTeamMember(Singleton<BattleInfo>.Instance.teamGroupID, i)));
                    }
                }
                UIBattleReward uiReward = uiGameObject.GetComponent<UIBattleReward>();
                // Stays 0 for every branch except the default level reward.
                int nRank = 0;
                if (uiReward != null)
                {
                    if (battleType == Game.BattleType.WorldBoss)
                    {
                        uiReward.InitWorldBoss(HeroList, () =>
                        {
                            onFinished(uiReward);
                        });
                    }
                    else if (battleType == Game.BattleType.Mine)
                    {
                        uiReward.InitMine(Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win, HeroList, () =>
                        {
                            onFinished(uiReward);
                        }, false);
                    }
                    else if (battleType == Game.BattleType.Expedition)
                    {
                        uiReward.InitExpedition(HeroList, () =>
                        {
                            onFinished(uiReward);
                        }, false);
                    }
                    else if (battleType == Game.BattleType.Guild)
                    {
                        int nGuildHurt = 0;
                        if (Singleton<BattleInfo>.Instance.ClearInfo.ContainsKey("Guild"))
                        {
                            // Damage dealt is read from ClearInfo under "Guild"; a missing key
                            // leaves 0.
                            nGuildHurt = (int)Singleton<BattleInfo>.Instance.ClearInfo["Guild"];
                        }
                        uiReward.InitGuild(HeroList, nGuildHurt, () =>
                        {
                            onFinished(uiReward);
                        }, false);
                    }
                    else if (battleType == Game.BattleType.PVP || battleType == Game.BattleType.PVP2 || battleType == Game.BattleType.PVP4)
                    {
                        // A win shows the arena reward and, after completion, reloads the mailbox
                        // and then refreshes the mail hint; a loss shows the lose view.
                        if (Singleton<BattleInfo>.Instance.pvptype == BattleInfo.PVPtype.win)
                        {
                            uiReward.InitArena(UIBattleReward.UIType.eArena, HeroList, () =>
                            {
                                onFinished(uiReward);
                                Singleton<MainPlayer>.Instance.LoadMailBox(() =>
                                {
                                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eMail);
                                });
                            }, false);
                        }
                        else
                        {
                            uiReward.InitArena(UIBattleReward.UIType.eLose, HeroList, () =>
                            {
                                onFinished(uiReward);
                            }, false);
                        }
                    }
                    else if (battleType == Game.BattleType.PVP3)
                    {
                        uiReward.InitFormationPVP(UIBattleReward.UIType.eFormationPVP, HeroList, () =>
                        {
                            onFinished(uiReward);
                            // After completion the mailbox is reloaded and the mail hint refreshed
                            // once loading ends.
                            Singleton<MainPlayer>.Instance.LoadMailBox(() =>
                            {
                                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eMail);
                            });
                        }, false);
                    }
                    else if(battleType == Game.BattleType.Unlimited)
                    {
                        uiReward.InitEndlessLevel(HeroList, () =>
                        {
                            onFinished(uiReward);
                            // The update hook on MainPlayer is optional and runs only when set.
                            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                                Singleton<MainPlayer>.Instance.fnUpdateUI();
                        });
                    }
                    else
                    {
                        // The rank is read only for levels whose LevelTime value is zero or more
                        // and when ClearInfo holds "getRank"; otherwise 0 is passed.
                        if (CommonData.Instance.mLevelTable.GetValue<int>(Singleton<BattleInfo>.Instance.levelID, "LevelTime") >= 0)
                        {
                            if (Singleton<BattleInfo>.Instance.ClearInfo.ContainsKey("getRank"))
                            {
                                nRank = (int)Singleton<BattleInfo>.Instance.ClearInfo["getRank"];
                                
                            }
                        }
                        uiReward.Init(UIBattleReward.UIType.eReward, Singleton<BattleInfo>.Instance.levelID, HeroList, nRank, () =>
                        {
                            onFinished(uiReward);
                        }, false);
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        // Runs when EndScene destroys the root, passing this component to
        // MRelease.ClearAllObjectPoint.
        MRelease.ClearAllObjectPoint(this);
    }
}
