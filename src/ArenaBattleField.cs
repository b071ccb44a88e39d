/*
 * Obsolete arena battle set up as a real PvP fight that closes tactic setup and forbids leaving.
 * Its team type comes from the config argument, and only the first step records the battle id in
 * the battle info.
 */
using ETModel;
using System;

namespace ETHotfix
{
    [Obsolete("高阶竞技场已废弃")]
    public class ArenaBattleField : PlayerBattleField
    {
        public override BattleType BattleType => BattleType.Arena;
        public int Step;
        public bool IsJump;
        private int m_TeamType;
        public override TeamType TeamType => (TeamType)m_TeamType;

        public override bool CloseTacticsSet => true;
        public override bool ExitJump => true;
        public override bool BeforeBattleResult => true;
        public override bool PreJumpBeforeFight => false;
        public override bool CantExit => true;
        public override bool IsRealPvp => true;

        protected override void OnAwake()
        {
            base.OnAwake();
            this.Step = 1;
            this.IsJump = false;
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            this.BattleTime = 180;
            // Only step 1 stores BattleId under "ArenaId"; steps set later through SetStep write
            // nothing here.
            if(this.Step == 1)
            {
                this.BattleInfo.Other.SetLong("ArenaId", this.BattleId);
            }
        }

        public void SetStep(int step)
        {
            this.Step = step;
        }

        protected override void OnConfig(object args)
        {
            // Null args leave m_TeamType at its current value, 0 on a fresh instance; an argument
            // that is not a boxed int makes the cast throw.
            if(args != null)
            {
                m_TeamType = (int)args;
            }
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
        }
    }
}
