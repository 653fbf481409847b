/*
 * Runs the guild dungeon battle. Manager.CreateInstance adds it for the Guild battle type,
 * BindMethods points the shared fight hooks at its private handlers, and Init creates the one-slot
 * score store. Enemy kills add to the score, which is kept within 0 to 1000 and is written under
 * "Guild" when finished data is saved. The first of TimeOut, Lose or Win to run fixes eResult and
 * reports the run, and the other two then return at once. TimeOut and Lose also send the player to
 * the lobby, while Win only stops the HUD timer.
 */
using UnityEngine;

namespace FightingBehavior
{
    /// <summary>
    /// 公会副本
    /// </summary>
    public class GuildCopies : Manager
    {
        /// <summary>
        /// 累積數值散列
        /// </summary>
        private AntiCheat_IntArray Score = null;

        /// <summary>
        /// 宣告此遊戲行為
        /// </summary>
        public GuildCopies()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Init()
        {
            base.Init();

            // Keeps a store that already exists rather than resetting it. Index 0 is its only
            // slot, and only GetScore and SetScore read or write it.
            if (Score == null)
            {
                Score = new AntiCheat_IntArray(new int[1]);
            }
        }

        /// <summary>
        /// 設定為數值
        /// </summary>
        /// <param name="value"></param>
        private void SetScore(int value)
        {
            Score[0] = value;
        }

        /// <summary>
        /// 回傳數值
        /// </summary>
        /// <returns></returns>
        private int GetScore()
        {
            return Score[0];
        }

        /// <summary>
        /// 加分
        /// </summary>
        /// <param name="score"></param>
        public void AddScore(int score)
        {
            int _scorce = GetScore();
            _scorce += score;
            // The stored total is held to 0..1000: 990 plus 30 stores 1000, and 20 plus -50 stores
            // 0.
            SetScore(Mathf.Clamp(_scorce, 0, 1000));
            mainCtrl.GameUI.SetScore(_scorce);
        }

        /// <summary>
        /// 資料回傳到 Server
        /// </summary>
        private void ReturnDataToServer()
        {
            if (mainCtrl.DropDataManager.isUsingServer)
            {
                mainCtrl.DropDataManager.SaveFinishedData();
            }
            else
            {
                PlayerPrefController.ClearAllData();
            }
        }

        /// <summary>
        /// 計時結束
        /// </summary>
        private void TimeOut()
        {
            // Only the first outcome counts. Once Lose or Win has set eResult, a later timeout
            // does nothing.
            if (eResult != EResult.None) return;

            eResult = EResult.Lose;
            // Treasures in the current room are picked up and saved before the run is reported and
            // the scene changes.
            mainCtrl.Dungeon.CurrentRoom.PickTreasures();
            mainCtrl.Dungeon.CurrentRoom.SaveTreasures(true);
            ReturnDataToServer();
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.TurnOnTimeBarTimer(false);
            Scene3D.GoToLobbyScene(2.0f, true, true);   // 時間到 返回大廳
        }

        /// <summary>
        /// 輸
        /// </summary>
        private void Lose()
        {
            if (eResult != EResult.None) return;

            eResult = EResult.Lose;
            // Unlike TimeOut, a loss from the whole team dying shows the finish panel and does not
            // pick up the room's treasures.
            var finish = mainCtrl.GameUI.pFinish; 
            finish.SetActive(true);
            ReturnDataToServer();
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.TurnOnTimeBarTimer(false);
            Scene3D.GoToLobbyScene(2.0f, true);
        }

        /// <summary>
        /// 贏
        /// </summary>
        private void Win()
        {
            if (eResult != EResult.None) return;

            // Win changes no scene. It is bound both to the final-show hook and to the lobby hook,
            // so leaving while the result is still None records a win.
            eResult = EResult.Win;
            ReturnDataToServer();
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.TurnOnTimeBarTimer(false);
        }

        /// <summary>
        /// 實作顯示 UI
        /// </summary>
        private void _ShowUI()
        {
            mainCtrl.GameUI.InitScore(0);

            if (haveTiming)
            {
                mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = haveTiming;
                // The countdown runs for timeLimit and calls TimeOut when it expires. Levels
                // without a limit get no timer.
                mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 0.0f, TimeOut, HUDLevelInfo.ETimeType.Countdown);
            }
        }

        /// <summary>
        /// 實作敵人死亡
        /// </summary>
        private void _OnEnemyDead(int monster_id, int score, System.Action MakeTreasure)
        {
            // The kill score is added before the shared fight state handles the death and its
            // treasure callback.
            AddScore(score);
            mainCtrl.FightState.OnEnemyDeadB(monster_id, MakeTreasure);
        }

        /// <summary>
        /// 實作顯示回合數
        /// </summary>
        private void _ShowRound()
        {
            mainCtrl.GameUI.pHUDGuildCopies.ShowRound(mainCtrl.Dungeon.GetRoundIndex(mainCtrl.Round));
        }

        /// <summary>
        /// 實作當玩家全死亡
        /// </summary>
        private void _OnPCAllDead(PCController PCtrl)
        {
            // The last hero is shown again, but its controller is switched off before the loss is
            // handled.
            PCtrl.gameObject.SetActive(true);
            PCtrl.enabled = false;
            Lose();
        }

        private void _OnSaveFinishedData(System.Collections.Generic.Dictionary<string, object> finishedData)
        {
            // Dictionary.Add throws if the "Guild" key is already present, so this hook can add to
            // a given dictionary only once.
            finishedData.Add("Guild", GetScore());
        }

        private void _GetDrops(ref System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, int>> output, NPCController monster)
        {
            // The monster argument is ignored. Drops come from the guild drop table for the
            // current round.
            mainCtrl.DropDataManager.GetItemFromGuildDrop(ref output, mainCtrl.Dungeon.GetRoundIndex(mainCtrl.Round));
        }

        public static void ReplaceForce(Game.EnemyInfo info, int force)
        {
            // Replaces the two digits at the ten-thousands and hundred-thousands places with force
            // and keeps the rest. ID 12345678 with force 7 gives 12000000 + 70000 + 5678 =
            // 12075678. A force of 100 or more carries into the millions part.
            info.m_MonsterID = (info.m_MonsterID / 1000000) * 1000000 + force * 10000 + info.m_MonsterID % 10000;
        }

        /// <summary>
        /// 綁定方法
        /// </summary>
        protected override void BindMethods()
        {
            // base.BindMethods first fills every hook with a no-op default, then the lines below
            // replace the ones this battle type uses.
            base.BindMethods();
            ShowUI = _ShowUI;
            OnFinalShowHandle = Win;
            OnEnemyDead = _OnEnemyDead;
            StartTimer = mainCtrl.FightState.StartTimer;
            ShowRound = _ShowRound;
            OnPCAllDead = _OnPCAllDead;
            OnSaveFinishedData = _OnSaveFinishedData;
            OnToLobbyScene = Win;
            GetDrops = _GetDrops;
        }
    }
} 
