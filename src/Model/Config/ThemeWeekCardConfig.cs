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

        public List<BonusInfo> GetBonusInfos()
        {
            List<BonusInfo> infos = new List<BonusInfo>();
            for (int i = 0; this.Items != null && i + 1 < this.Items.Length; i += 2)
            {
                infos.Add(BonusInfo.Build(this.Items[i], this.Items[i + 1]));
            }
            return infos;
        }
    }

    public class ThemeWeekCardConfigCategory : ConfigCategory<ThemeWeekCardConfigCategory, ThemeWeekCardConfig>
    {
    }
}
