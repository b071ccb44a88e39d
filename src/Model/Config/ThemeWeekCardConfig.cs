/*
 * Week card rows hold a name and the reward pairs granted on purchase, which are turned into
 * BonusInfo lists on request.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 周卡：名称与购买时的奖励（id, 数量成对）
    /// </summary>
    public class ThemeWeekCardConfig : IConfig
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int[] Items { get; set; }

        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items);
    }

    public class ThemeWeekCardConfigCategory : ConfigCategory<ThemeWeekCardConfigCategory, ThemeWeekCardConfig>
    {
    }
}
