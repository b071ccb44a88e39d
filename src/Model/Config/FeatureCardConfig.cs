namespace ETModel
{
    /// <summary>
    /// 特权卡：DeadLine 为购买后的有效秒数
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
