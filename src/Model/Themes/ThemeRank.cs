/*
 * Theme subclass adding only a constructor that forwards its arguments.
 */
namespace ETModel
{
    /// <summary>
    /// 活动排行：ProgValue 为已点赞
    /// </summary>
    public class ThemeRank : Theme
    {
        public ThemeRank(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
