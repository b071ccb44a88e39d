/*
 * Thin lookup bound to one battlefield. GetEnemyUnit calls GetUnit with its second argument set to
 * true, so units that are already dead are found too.
 */
namespace ETHotfix
{
    /// <summary>
    /// 战斗中按 id 找交战单位（包括已阵亡的）
    /// </summary>
    public class FightComponent
    {
        private readonly BaseBattleField m_BattleField;

        public FightComponent(BaseBattleField battleField)
        {
            this.m_BattleField = battleField;
        }

        public SubUnit GetEnemyUnit(long id)
        {
            return this.m_BattleField.GetUnit(id, true);
        }
    }
}
