using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 活动 Boss 的阶段奖励：Theme 主题的 Boss 打到第 Step 阶段给 Reward（物品 id 与数量成对）
    /// </summary>
    public class ThemeBossConfig : IConfig
    {
        public int Id { get; set; }

        public int Theme { get; set; }

        public int Step { get; set; }

        public int[] Reward { get; set; }
    }

    public class ThemeBossConfigCategory : ConfigCategory<ThemeBossConfigCategory, ThemeBossConfig>
    {
        public ThemeBossConfig GetConfig(int theme, int step) => this.Values.FirstOrDefault(c => c.Theme == theme && c.Step == step);
    }
}
