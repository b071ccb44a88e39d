/*
 * Config rows for hero epic chapters, naming the lead unit and its holy item level in battle; base
 * lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄史诗的章节：主角单位与出战时它的圣物等级
    /// </summary>
    public class HeroPoetryChapterConfig : IConfig
    {
        public int Id { get; set; }

        public int UnitId { get; set; }

        public int holyItem { get; set; }
    }

    public class HeroPoetryChapterConfigCategory : ConfigCategory<HeroPoetryChapterConfigCategory, HeroPoetryChapterConfig>
    {
    }
}
