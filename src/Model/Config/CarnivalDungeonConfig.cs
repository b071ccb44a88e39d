/*
 * Stores carnival dungeon boss damage reward tiers as theme rows, where the group is the
 * difficulty.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 嘉年华地下城 Boss 的伤害奖励档：组为难度，伤害达到 Damage 领奖
    /// </summary>
    public class CarnivalDungeonConfig : ThemeConfig
    {
        public long Damage { get; set; }
    }

    public class CarnivalDungeonConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(CarnivalDungeonConfig);

        public CarnivalDungeonGroup GetGroup(int group)
        {
            // Casts every row of the group to CarnivalDungeonConfig and wraps them in a new
            // CarnivalDungeonGroup on each call.
            return new CarnivalDungeonGroup { Configs = this.GetConfigs(group).Values.Cast<CarnivalDungeonConfig>().ToList() };
        }
    }
}
