/*
 * An entity tied to one battle field. The field is either set explicitly by SetBattle or taken in
 * OnInit from a parent that is a battle field or another BattleComponent, and disposal drops the
 * reference.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 属于某场战斗的组件
    /// </summary>
    public class BattleComponent : Entity
    {
        public BaseBattleField BattleField { get; private set; }

        public void SetBattle(BaseBattleField battleField)
        {
            this.BattleField = battleField;
        }

        /// <summary>
        /// 没有指定战斗时沿用父级的战斗
        /// </summary>
        public void OnInit()
        {
            if (this.BattleField == null)
            {
                // With no battle parent, BattleField stays null here, and only SetBattle can
                // supply it.
                this.BattleField = this.Parent as BaseBattleField ?? (this.Parent as BattleComponent)?.BattleField;
            }
        }

        protected override void OnDisposed()
        {
            this.BattleField = null;
        }
    }
}
