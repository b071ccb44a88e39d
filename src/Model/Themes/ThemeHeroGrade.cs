/*
 * Adds nothing to Theme but a constructor that passes its three arguments through.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄毕业纪念册：ProgValue2 为收藏的英雄，ProgValue 为它的毕业等级
    /// </summary>
    public class ThemeHeroGrade : Theme
    {
        public ThemeHeroGrade(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
