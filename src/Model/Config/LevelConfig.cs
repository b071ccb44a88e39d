using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 关卡的敌方：第 Chapter 章第 Level 关的怪物队伍（TeamConfig）。
    /// 主线章为 1 起的章号；其他关卡以关卡类型（如 50000）或主题活动 id 为章，Level 为层数或活动的关卡号
    /// </summary>
    public class LevelConfig : IConfig
    {
        public int Id { get; set; }
        public int Chapter;
        public int Level;
        public int Team;
    }

    public class LevelConfigCategory : ConfigCategory<LevelConfigCategory, LevelConfig>
    {
        public LevelConfig GetLevel(int chapter, int level) => this.Values.FirstOrDefault(c => c.Chapter == chapter && c.Level == level);
    }
}
