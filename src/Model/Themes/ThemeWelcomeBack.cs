/*
 * Inherits the return-period date helpers from ThemeWelcomeBackBase and adds no members.
 */
namespace ETModel
{
    /// <summary>
    /// 回归主活动：回归期内领一次首日奖励（分表第一档）
    /// </summary>
    public class ThemeWelcomeBack : ThemeWelcomeBackBase
    {
        public ThemeWelcomeBack(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
