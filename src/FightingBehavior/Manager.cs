/*
 * Defines the common base for battle-type behaviours and the single per-scene instance through
 * which fight code reaches them. CreateInstance picks a subclass from the scene's battle type and
 * attaches it to the scene object. It then sets main and mainCtrl and calls BindMethods and Init
 * in that order. Behaviour is exposed as public delegate fields: the base binds each one to a
 * no-op or fixed answer from Methods, and subclasses replace only the ones they need. eResult
 * holds the outcome and stays None until a handler sets Lose or Win, and Lose here and most
 * subclass outcome handlers return early once it is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FightingBehavior
{
    /// <summary>
    /// 戰鬥類型
    /// </summary>
    public abstract class Manager : MonoBehaviour
    {
        // - 成員 -

        /// <summary>
        /// 實體
        /// </summary>
        public static Manager Instance;

        /// <summary>
        /// 場景
        /// </summary>
        public Scene3D main = null;

        /// <summary>
        /// 角色控制器
        /// </summary>
        public TELRIRELMainController mainCtrl = null;

        /// <summary>
        /// 計時時間
        /// </summary>
        protected int timeLimit;

        /// <summary>
        /// 有沒有計時
        /// </summary>
        public bool haveTiming;

        // - 方法成員 -

        /// <summary>
        /// 顯示 UI
        /// </summary>
        public DShowUI ShowUI = null;

        /// <summary>
        /// 最後顯示處理常式
        /// </summary>
        public DOnFinalShowHandle OnFinalShowHandle = null;

        /// <summary>
        /// 敵人死亡時
        /// </summary>
        public DOnEnemyDead OnEnemyDead = null;

        /// <summary>
        /// 開始計時
        /// </summary>
        public DStartTimer StartTimer = null;

        /// <summary>
        /// 顯示回合數
        /// </summary>
        public DShowRound ShowRound = null;

        /// <summary>
        /// 玩家全死亡時
        /// </summary>
        public DOnPCAllDead OnPCAllDead = null;

        /// <summary>
        /// 儲存完成資料時
        /// </summary>
        public DOnSaveFinishedData OnSaveFinishedData = null;

        /// <summary>
        /// 回到大廳場景時
        /// </summary>
        public DOnToLobbyScene OnToLobbyScene = null;

        /// <summary>
        /// 取得掉落物時
        /// </summary>
        public DGetDrops GetDrops = null;

        /// <summary>
        /// Hook for one controller killed by another. The base binds a no-op.
        /// </summary>
        public DOnICtrlDead OnICtrlDead = null;

        /// <summary>
        /// Hook for damage one controller deals to another. The base binds a no-op.
        /// </summary>
        public DRecordDamage RecordDamage = null;

        /// <summary>
        /// Checks a controller against paired condition and value arrays. The base binding always
        /// answers true.
        /// </summary>
        public DCondition Condition = null;

        /// <summary>
        /// 回復條件
        /// </summary>
        public Func<bool> ResumeCondition;

        /// <summary>
        /// PVP玩家隊伍入場時
        /// </summary>
        public Action PVPPlayerTeamEnterGame;

        /// <summary>
        /// PVP敵方隊伍入場時
        /// </summary>
        public Action PVPEnemyEnterGame;

        /// <summary>
        /// Two-flag HUD toggle hook. The base binds a no-op.
        /// </summary>
        public Action<bool, bool> ToggleHUD;

        /// <summary>
        /// 當角色被殺死後
        /// </summary>
        public Action<PCController> OnPCDeadEnd;

        // - 方法 -

        /// <summary>
        /// 創造實體
        /// </summary>
        /// <param name="main"></param>
        public static void CreateInstance(Scene3D main)
        {
            // Only one behaviour exists per scene. A second call logs an error and leaves the
            // existing instance and its bindings as they are.
            if (Instance != null)
            {
                DebugFight.LogError("Instance already exist .");
                return;
            }

            // Each battle type gets its own subclass, except ARAMStory and ARAM, which share ARAM.
            // Any type not listed falls back to Default.
            switch (main.eBattleType)
            {
                case Game.BattleType.Guild:
                    Instance = main.gameObject.AddComponent<GuildCopies>();
                    break;
                case Game.BattleType.Expedition:
                    Instance = main.gameObject.AddComponent<Expedition>();
                    break;
                case Game.BattleType.ARAMStory:
                case Game.BattleType.ARAM:
                    Instance = main.gameObject.AddComponent<ARAM>();
                    break;
                case Game.BattleType.PVP:
                    Instance = main.gameObject.AddComponent<PVP>();
                    break;
                case Game.BattleType.PVP2:
                    Instance = main.gameObject.AddComponent<PVP2>();
                    break;
                case Game.BattleType.PVP3:
                    Instance = main.gameObject.AddComponent<PVP3>();
                    break;
                case Game.BattleType.PVP4:
                    Instance = main.gameObject.AddComponent<PVP4>();
                    break;
                case Game.BattleType.Pyramid:
                    Instance = main.gameObject.AddComponent<Pyramid>();
                    break;
                case Game.BattleType.Unlimited:
                    Instance = main.gameObject.AddComponent<Unlimited>();
                    break;
                case Game.BattleType.Mine:
                    Instance = main.gameObject.AddComponent<Mine>();
                    break;
                case Game.BattleType.WorldBoss:
                    Instance = main.gameObject.AddComponent<WorldBoss>();
                    break;
                case Game.BattleType.Festival:
                    Instance = main.gameObject.AddComponent<Festival>();
                    break;
                default:
                    Instance = main.gameObject.AddComponent<Default>();
                    break;
            }

            // main and mainCtrl must be set before BindMethods, because subclasses bind delegates
            // taken from mainCtrl. mainCtrl is null if main is not an TELRIRELMainController.
            Instance.main = main;
            Instance.mainCtrl = main as TELRIRELMainController;
            Instance.BindMethods();
            // Init comes last, once main, mainCtrl and every hook are set.
            Instance.Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected virtual void Init()
        {
            // A missing or zero LimitTime means the level has no timer; the lobby has no level.
            timeLimit = mainCtrl != null ? CommonData.Instance.mLevelTable.GetValue<int>(mainCtrl.LevelID, "LimitTime", 0) : 0;
            // haveTiming is decided from the level table before the saved override below. The
            // override therefore changes only the length of the timer, never whether there is one:
            // a level with limit 0 and a saved 60 keeps haveTiming false.
            haveTiming = timeLimit > 0;

            // A saved timing value replaces timeLimit for any level, lobby included.
            if (PlayerPrefs.HasKey(PlayerPrefsKey.FTiming))
            {
                timeLimit = PlayerPrefs.GetInt(PlayerPrefsKey.FTiming);
            }
        }

        /// <summary>
        /// 結果
        /// </summary>
        public EResult eResult { get; protected set; }

        /// <summary>
        /// It is protected, so only this class and its subclasses can subscribe. Lose(PCController)
        /// raises it after the game is paused.
        /// </summary>
        protected event LoseEvent OnLoseEvent;

        /// <summary>
        /// 綁定方法
        /// </summary>
        protected virtual void BindMethods()
        {
            // Every hook gets a default so callers can invoke them without null checks. Each
            // Methods overload matches one delegate shape; Condition defaults to true and
            // ResumeCondition to false.
            ShowUI = Methods.Empty;
            OnFinalShowHandle = Methods.Empty;
            OnEnemyDead = Methods.Empty;
            StartTimer = Methods.Empty;
            ShowRound = Methods.Empty;
            OnPCAllDead = Methods.Empty;
            OnSaveFinishedData = Methods.Empty;
            OnToLobbyScene = Methods.Empty;
            GetDrops = Methods.Empty;
            OnICtrlDead = Methods.Empty;
            RecordDamage = Methods.Empty;
            Condition = Methods.ReturnTrue;
            ResumeCondition = Methods.ReturnFalse;
            PVPPlayerTeamEnterGame = Methods.Empty;
            PVPEnemyEnterGame = Methods.Empty;
            ToggleHUD = Methods.Empty;
            OnPCDeadEnd = Methods.Empty;
        }

        /// <summary>
        /// 顯示 UI
        /// </summary>
        public delegate void DShowUI();

        /// <summary>
        /// 最後顯示處理常式
        /// </summary>
        public delegate void DOnFinalShowHandle();

        /// <summary>
        /// 敵人死亡時
        /// </summary>
        public delegate void DOnEnemyDead(int monster_id, int score, Action MakeTreasure);

        /// <summary>
        /// 開始計時
        /// </summary>
        public delegate void DStartTimer();

        /// <summary>
        /// 顯示回合數
        /// </summary>
        public delegate void DShowRound();

        /// <summary>
        /// 玩家全死亡時
        /// </summary>
        public delegate void DOnPCAllDead(PCController PCtrl);

        /// <summary>
        /// 儲存完成資料時
        /// </summary>
        public delegate void DOnSaveFinishedData(Dictionary<string, object> finishedData);

        /// <summary>
        /// 回到大廳場景時
        /// </summary>
        public delegate void DOnToLobbyScene();

        /// <summary>
        /// 取得掉落物時
        /// </summary>
        /// <param name="output"></param>
        /// <param name="monster">怪物</param>
        public delegate void DGetDrops(ref List<KeyValuePair<string, int>> output, NPCController monster);

        protected delegate void LoseEvent();

        public delegate void DOnICtrlDead(IController acter, IController beActer);

        public delegate void DRecordDamage(IController acter, IController beActer, int damage);

        public delegate bool DCondition(IController iCtrl, int[] condition, int[] conValue);

        /// <summary>
        /// 結果
        /// </summary>
        public enum EResult
        {
            /// <summary>
            /// 戰鬥中
            /// </summary>
            None,

            /// <summary>
            /// 輸
            /// </summary>
            Lose,

            /// <summary>
            /// 贏
            /// </summary>
            Win,

            /// <summary>
            /// Undefine shares None's value, so a comparison with either matches the same state.
            /// None is also the starting value of eResult.
            /// </summary>
            Undefine = None
        }


        public void Lose(PCController pCtrl)
        {
            // The hero is shown again and its controller disabled even when a result is already
            // set. A repeated call skips only the steps after the check.
            pCtrl.gameObject.SetActive(true);
            pCtrl.enabled = false;
            if (eResult != EResult.None) return;
            eResult = EResult.Lose;
            main.GameUI.m_front.PushFinishUI(0);
            main.GameUI.ToggleHUD(false, false, true);

            // 暫停遊戲
            PauseController.Instance.ChangeGameSpeed(0);
            // The lose event fires after the finish UI is pushed, the HUD is hidden and the game
            // speed is set to zero.
            if (OnLoseEvent != null) OnLoseEvent();
            // The lobby transition sits in the server-leave callback, so the scene changes only
            // when BattleInfo invokes that callback.
            Singleton<BattleInfo>.Instance.leaveInstanceToServer(() =>
            {
                Scene3D.GoToLobbyScene(2.0f, false);   // 死光 返回大廳
            });
        }

        /// <summary>
        /// Hook for subclasses to send their battle data; the base sends nothing.
        /// LeaveInstanceToServer calls it before OnToLobbyScene.
        /// </summary>
        public virtual void SetDataToServer() { }

        /// <summary>
        /// Leaves the battle early. It marks the PVP outcome as lose, sends data, fires the lobby
        /// hook, pauses the UI, turns off the main hero's AI and sets RankEqualZero. It then
        /// records isLeave and isDead and leaves through BattleInfo. mainCtrl must be set.
        /// </summary>
        public void LeaveInstanceToServer(bool isLeave, bool isDead)
        {
            // The PVP result is set to lose for every battle type, not only PVP ones.
            Singleton<BattleInfo>.Instance.pvptype = BattleInfo.PVPtype.lose;

            if ((Scene3D.Scene3DInstance.eBattleType == Game.BattleType.WorldBoss))
            {
                // World boss battles first clear the world boss state. The callback passed here
                // does nothing.
                Singleton<MainPlayer>.Instance.worldBossManager.ClearWorldBoss(
                    0, false,
                    () =>
                    {
                        return;
                    });

                SetDataToServer();
                OnToLobbyScene();
                PauseController.Instance.UIPause = true;
                mainCtrl.MainPCCtrl.AI.enabled = false;
                mainCtrl.RankEqualZero = true;

                Singleton<BattleInfo>.Instance.isLeave = isLeave;
                Singleton<BattleInfo>.Instance.isDead = isDead;

                Singleton<BattleInfo>.Instance.leaveInstanceToServer(() =>
                {
                    // The two branches differ only in this transition call. World boss battles use
                    // their own lobby transition, and both pass the same cleanup of physics time,
                    // saved prefs and tutorial save.
                    Singleton<BattleInfo>.Instance.WorldBossToLobbyScene(
                        () =>
                        {
                            PauseController.Instance.ResetPhysicsTime();
                            PlayerPrefController.ClearAllData();
                            TELRIRELTutorialState.DeleteSave();
                        });
                });
            }

            else
            {
                SetDataToServer();
                OnToLobbyScene();
                PauseController.Instance.UIPause = true;
                mainCtrl.MainPCCtrl.AI.enabled = false;
                mainCtrl.RankEqualZero = true;

                Singleton<BattleInfo>.Instance.isLeave = isLeave;
                Singleton<BattleInfo>.Instance.isDead = isDead;

                Singleton<BattleInfo>.Instance.leaveInstanceToServer(() =>
                {
                    Singleton<BattleInfo>.Instance.ToLobbyScene(
                        () =>
                        {
                            PauseController.Instance.ResetPhysicsTime();
                            PlayerPrefController.ClearAllData();
                            TELRIRELTutorialState.DeleteSave();
                        });
                });
            }
        }
    }
}
