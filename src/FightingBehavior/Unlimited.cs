/*
 * Uses the same bindings as Pyramid. Enemy deaths are forwarded without the score, all player
 * characters dying calls Lose, and drops are looked up per monster.
 */
namespace FightingBehavior
{
    public class Unlimited : Manager
    {
        public Unlimited()
        {
        }

        protected override void BindMethods()
        {
            base.BindMethods();
            OnEnemyDead = (monster_id, score, MakeTreasure) => mainCtrl.FightState.OnEnemyDeadA(monster_id, MakeTreasure);
            OnPCAllDead = Lose;
            OnToLobbyScene = mainCtrl.OnToLobbyScene;
            GetDrops = mainCtrl.DropDataManager.GetItemsFromMonster;
        }
    }
}
