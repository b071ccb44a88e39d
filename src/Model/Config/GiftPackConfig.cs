/*
 * Config rows for timed gift packs: trigger type, trigger value and duration in seconds; the
 * category adds nothing.
 */
namespace ETModel
{
    /// <summary>
    /// 限时礼包：Type 类事件达到 Value 时推出，Duration 秒后下架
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
