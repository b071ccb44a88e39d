/*
 * Stores the draw token in the theme data and keeps a separate exchange count for each tier.
 */
namespace ETModel
{
    /// <summary>
    /// 限时市场：用 DrawToken 道具抽奖，按档兑换
    /// </summary>
    public class MarketDraw : Theme
    {
        public MarketDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// 当前抽奖道具
        /// </summary>
        public int DrawToken { get => this.m_Data.QueryInt("DrawToken"); set => this.Set("DrawToken", value); }

        /// <summary>
        /// Exchange counts are keyed by tier No; AddExchangeTimes adds to the stored count rather
        /// than replacing it.
        /// </summary>
        private static readonly ThemeFlag s_ExchangeTimes = new ThemeFlag("ExchangeTimes");

        public int GetExchangeTimes(int no) => s_ExchangeTimes.Get(this, no);

        public void AddExchangeTimes(int no, int num) => s_ExchangeTimes.Add(this, no, num);
    }
}
