/*
 * A draw theme with no members of its own; all behaviour comes from Theme.
 */
namespace ETModel
{
    /// <summary>
    /// 嘉年华抽奖：消耗活动道具抽奖池，累计进度与排行
    /// </summary>
    public class CarnivalDraw : Theme
    {
        public CarnivalDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
