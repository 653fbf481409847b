using UnityEngine;

namespace Game
{
    /// <summary>
    /// Timed buff that counts its own lifetime and reports expiry once that lifetime reaches the
    /// limit.
    /// </summary>
    public class ExchangeBuff : Buff
    {
        public ExchangeBuff(FightEffect pFEffect, CharController pOwner)
            :
            base(pOwner, pFEffect, BuffFlag.NONE)
        {

        }
        /// <summary>
        /// Expired as soon as the lifetime reaches the limit, so a zero limit expires at once.
        /// </summary>
        public override bool IsExpired
        {
            get { return LifeTime >= LifeTimeLimit; } 
        }

        public override void Update()
        {
            if (!this.IsActived)
            {
                return;
            }
            // Scaling by the pause controller's flow speed keeps the lifetime still while the game
            // is paused.
            LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
        }

        public override void UnDo()
        {
            base.UnDo();
            this.IsActived = false;
        }

        public override void Active(int iConValue)
        {
            base.Active(iConValue);
            this.IsActived = true;
        }
    }
}
