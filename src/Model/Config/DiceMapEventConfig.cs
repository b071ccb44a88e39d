/*
 * Config rows for dice map tile events, each with an event type and a roll weight; the category
 * adds no lookup of its own.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图格子事件：Type 为事件类型（99 随机事件），Weight 为掷到它的权重
    /// </summary>
    public class DiceMapEventConfig : IConfig
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public int Weight { get; set; }
    }

    public class DiceMapEventConfigCategory : ConfigCategory<DiceMapEventConfigCategory, DiceMapEventConfig>
    {
    }
}
