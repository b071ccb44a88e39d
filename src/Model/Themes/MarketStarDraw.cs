/*
 * Plain Theme subclass whose only member is a constructor that hands its arguments to the base.
 */
namespace ETModel
{
    /// <summary>
    /// 星光摩天轮抽卡
    /// </summary>
    public class MarketStarDraw : Theme
    {
        public MarketStarDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
