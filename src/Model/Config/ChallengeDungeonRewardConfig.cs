using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 挑战副本奖励：Id = 章*100 + 关*10 + 类型（1 单人，2 多队，3 首通）；Items 为（道具 id, 数量）对，
    /// Rewards 为（类型, 道具 id, 概率）三元组的掉落
    /// </summary>
    public class ChallengeDungeonRewardConfig : IConfig
    {
        public int Id { get; set; }

        public int[] Items { get; set; }

        public Fix64[] Rewards { get; set; }

        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items);
    }

    public class ChallengeDungeonRewardConfigCategory : ConfigCategory<ChallengeDungeonRewardConfigCategory, ChallengeDungeonRewardConfig>
    {
    }
}
