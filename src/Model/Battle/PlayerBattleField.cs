/*
 * Defaults for player-started battles; subclasses override these virtual switches, and only
 * PreJumpBeforeFight defaults to true.
 */
namespace ETHotfix
{
    /// <summary>
    /// 玩家发起的战斗，带各玩法的战斗规则开关
    /// </summary>
    public class PlayerBattleField : BaseBattleField
    {
        public virtual TeamType TeamType => default;
        public virtual bool BeforeBattleResult => false;
        public virtual bool CloseTacticsSet => false;
        public virtual bool ExitJump => false;
        public virtual bool PreJumpBeforeFight => true;
        public virtual bool CantExit => false;
        public virtual bool IsRealPvp => false;
    }
}
