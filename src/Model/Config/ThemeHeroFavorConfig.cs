/*
 * For each theme group, lists the hero ids that can be collected; the category adds nothing to the
 * base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄毕业纪念册可收藏的英雄（Id 为主题组）
    /// </summary>
    public class ThemeHeroFavorConfig : IConfig
    {
        public int Id { get; set; }

        public int[] HeroList { get; set; }
    }

    public class ThemeHeroFavorConfigCategory : ConfigCategory<ThemeHeroFavorConfigCategory, ThemeHeroFavorConfig>
    {
    }
}
