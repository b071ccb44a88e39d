/*
 * Red packet rows keyed by the packet item. Each holds blessing text keys, the reward item, its
 * total amount and the number of shares it splits into.
 */
namespace ETModel
{
    /// <summary>
    /// 红包（Id 即发送时消耗的红包道具）：总奖励分成 Count 份，RandomKeys 为随机祝福语的文案键
    /// </summary>
    public class RedPacketConfig : IConfig
    {
        public int Id { get; set; }

        public string[] RandomKeys { get; set; }

        public int ItemId { get; set; }

        public int Total { get; set; }

        public int Count { get; set; }
    }

    public class RedPacketConfigCategory : ConfigCategory<RedPacketConfigCategory, RedPacketConfig>
    {
    }
}
