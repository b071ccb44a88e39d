/*
 * Bounty task rows holding only an id and a draw weight. The category adds no lookups.
 */
namespace ETModel
{
    /// <summary>
    /// 悬赏任务：按权重抽取
    /// </summary>
    public class RewardBoardTaskConfig : IConfig
    {
        public int Id { get; set; }

        public int Weight { get; set; }
    }

    public class RewardBoardTaskConfigCategory : ConfigCategory<RewardBoardTaskConfigCategory, RewardBoardTaskConfig>
    {
    }
}
