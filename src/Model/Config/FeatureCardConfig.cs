/*
 * Config rows for privilege cards with their deadline value; the category uses only the base
 * lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 特权卡：DeadLine 为特权截止时间
    /// </summary>
    public class FeatureCardConfig : IConfig
    {
        public int Id { get; set; }
        public int DeadLine { get; set; }
    }

    public class FeatureCardConfigCategory : ConfigCategory<FeatureCardConfigCategory, FeatureCardConfig>
    {
    }
}
