/*
 * Plain row type for the carnival card-flipping pool, read by id through the base category with no
 * extra indexing.
 */
namespace ETModel
{
    /// <summary>
    /// 嘉年华翻牌的卡池：翻开一对得 Score 分，计时牌（IsTiming）加时，其他牌按类型 Type 计数
    /// </summary>
    public class CarnivalCardPoolConfig : IConfig
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public int Score { get; set; }

        public bool IsTiming { get; set; }
    }

    public class CarnivalCardPoolConfigCategory : ConfigCategory<CarnivalCardPoolConfigCategory, CarnivalCardPoolConfig>
    {
    }
}
