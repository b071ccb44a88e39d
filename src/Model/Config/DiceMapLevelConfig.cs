/*
 * Config rows for dice map chapters, each naming its map file key; the category uses only the base
 * lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图章节：Map 为地图文件 DiceMap/Dice_{Map} 的键
    /// </summary>
    public class DiceMapLevelConfig : IConfig
    {
        public int Id { get; set; }

        public int Map { get; set; }
    }

    public class DiceMapLevelConfigCategory : ConfigCategory<DiceMapLevelConfigCategory, DiceMapLevelConfig>
    {
    }
}
