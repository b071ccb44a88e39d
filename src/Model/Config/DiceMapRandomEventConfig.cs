/*
 * Config rows for dice map random events, each with an integer argument array whose meaning
 * depends on the event.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图随机事件：SubArgs 为事件参数（703 多走：步长）
    /// </summary>
    public class DiceMapRandomEventConfig : IConfig
    {
        public int Id { get; set; }

        public int[] SubArgs { get; set; }
    }

    public class DiceMapRandomEventConfigCategory : ConfigCategory<DiceMapRandomEventConfigCategory, DiceMapRandomEventConfig>
    {
    }
}
