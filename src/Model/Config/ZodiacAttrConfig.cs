using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 星的一级：达到该级要的职业图鉴分
    /// </summary>
    public class ZodiacAttrConfig : IConfig
    {
        public int Id { get; set; }

        public int Group { get; set; }

        public int Level { get; set; }

        public int NeedScore { get; set; }
    }

    public class ZodiacAttrConfigCategory : ConfigCategory<ZodiacAttrConfigCategory, ZodiacAttrConfig>
    {
        public ZodiacAttrConfig GetConfig(int group, int level) => this.Values.FirstOrDefault(c => c.Group == group && c.Level == level);
    }
}
