/*
 * Adds no members to Theme other than a constructor forwarding its arguments.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏通行证：ProgValue2 为选择的收藏
    /// </summary>
    public class ThemeFavorPass : Theme
    {
        public ThemeFavorPass(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
