/*
 * A ThemeAssign subclass that adds no state or behavior, so it inherits the hourly Balance
 * production unchanged.
 */
namespace ETModel
{
    /// <summary>
    /// 限时市场展台（产出规则同志向）
    /// </summary>
    public class MarketDisplay : ThemeAssign
    {
        public MarketDisplay(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
