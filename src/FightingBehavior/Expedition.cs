/*
 * Runs the expedition mode on the base Manager flow: enemy deaths, drops and lobby travel go
 * through the main controller, and an all-dead party triggers the base Lose. The lose event marks
 * the run as dead and stores the current room. When finished data is saved, each team member's ID
 * and HP, MP and UC percentages are added under Members. BindMethods reads mainCtrl without a null
 * check, so a main controller must exist when it runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FightingBehavior
{
    public class Expedition : Manager
    {
        /// <summary>
        /// Subscribed to the base lose event; stores the death flag and the current room ID in
        /// BattleInfo.
        /// </summary>
        void OnLose()
        {
            Singleton<BattleInfo>.Instance.ExIsDead = true;
            Singleton<BattleInfo>.Instance.roomID = TELRIRELMainController.Instance.Dungeon.CurrentRoom.RoomID;
        }

        void _OnSaveFinishedData(Dictionary<string, object> finishedData)
        {
            List<Dictionary<string, int>> currentMemberData = new List<Dictionary<string, int>>();
            CharacterAttribute attr = null;
            Dictionary<string, int> dict = null;
            for (int i = 0; i < TELRIRELMainController.Instance.iCtrlManager.PlayerTeam.Count; i++)
            {
                attr = TELRIRELMainController.Instance.iCtrlManager.PlayerTeam[i].CharAttr;

                // 更新角色血與魔力
                float hp100 = attr.HP * 100f / attr.MaxHP;
                float mp100 = attr.MP * 100f / attr.MaxMP;
                float uc100 = attr.UC * 100f / attr.MaxUC;

                dict = new Dictionary<string, int>();
                dict.Add("ID", attr.HeroID);
                // Values are rounded up to whole percentages: HP 333 of 1000 gives 33.3, stored as
                // 34.
                dict.Add("HP", Mathf.CeilToInt(hp100));
                dict.Add("MP", Mathf.CeilToInt(mp100));
                dict.Add("UC", Mathf.CeilToInt(uc100));
                currentMemberData.Add(dict);
            }

            // Dictionary.Add throws if finishedData already holds a Members key.
            finishedData.Add("Members", currentMemberData);
        }

        protected override void BindMethods()
        {
            base.BindMethods();
            OnEnemyDead = (monster_id, score, MakeTreasure) =>
            {
                mainCtrl.FightState.OnEnemyDeadA(monster_id, MakeTreasure);
            };
            OnPCAllDead = Lose;
            OnSaveFinishedData = _OnSaveFinishedData;
            OnToLobbyScene = mainCtrl.OnToLobbyScene;
            GetDrops = mainCtrl.DropDataManager.GetItemsFromMonster;

            // The handler is added on each BindMethods call, so binding twice would run OnLose
            // twice per loss.
            OnLoseEvent += OnLose;
        }
    }
}
