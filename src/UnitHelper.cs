using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位：升级花费与名字
    /// </summary>
    public class UnitHelper : SingleComponent<UnitHelper>
    {
        /// <summary>
        /// 从 from 级一级级升过 to 级所花的金币（UnitLevelConfig 第 from..to 行之和）
        /// </summary>
        public long GetUpgradeCostGold(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Gold ?? 0;
            }
            return sum;
        }

        public long GetUpgradeCostExp(Player player, int unitType, int from, int to)
        {
            long sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Exp ?? 0;
            }
            return sum;
        }

        public int GetUpgradeCostDust(Player player, int unitType, int from, int to)
        {
            int sum = 0;
            for (int level = from; level <= to; level++)
            {
                sum += UnitLevelConfigCategory.Instance.Get(level)?.Dust ?? 0;
            }
            return sum;
        }

        /// <summary>
        /// 日志里的单位名：名字加配置 id
        /// </summary>
        public string GetUnitTopName(int unitId)
        {
            return $"{UnitConfigCategory.Instance.Get(unitId)?.Name}({unitId})";
        }
    }
}
