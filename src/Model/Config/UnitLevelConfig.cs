/*
 * Each row is one level, keyed by Id, and gives the gold, experience and dust costs of levelling;
 * the category adds no lookups of its own.
 */
namespace ETModel
{
    /// <summary>
    /// 单位升级：Id 为等级，从该级升到下一级的金币、经验与尘
    /// </summary>
    public class UnitLevelConfig : IConfig
    {
        public int Id { get; set; }

        public long Gold { get; set; }

        public long Exp { get; set; }

        public int Dust { get; set; }
    }

    public class UnitLevelConfigCategory : ConfigCategory<UnitLevelConfigCategory, UnitLevelConfig>
    {
    }
}
