namespace ETModel
{
    /// <summary>
    /// 推送礼包：类型 Type 的条件达到 Value 时推送，Duration 秒后过期
    /// </summary>
    public class GiftPackConfig : IConfig
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public int Value { get; set; }

        public int Duration { get; set; }
    }

    public class GiftPackConfigCategory : ConfigCategory<GiftPackConfigCategory, GiftPackConfig>
    {
    }
}
