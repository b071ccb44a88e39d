/*
 * Keeps the wish draw's state on top of the hero draw. It holds, for each pool item, a flag for
 * whether the first guaranteed drop has fired and a count of draws since that item last came up.
 * Both are stored through ThemeFlag keys on this theme.
 */
namespace ETModel
{
    /// <summary>
    /// 心愿抽卡：ProgValue 为心愿英雄，ProgValue2 为距上次出心愿英雄的抽数，ProgValue3 为总抽数
    /// </summary>
    public class ThemeWishDraw : ThemeHeroDraw
    {
        public ThemeWishDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        private static readonly ThemeFlag s_FirstItemGuard = new ThemeFlag("FirstItemGuard");

        /// <summary>
        /// Indexed by item number no, so GetDrawTimes and SetDrawTimes must use the same numbering
        /// for a count to round-trip.
        /// </summary>
        private static readonly ThemeFlag s_DrawTimes = new ThemeFlag("DrawTimes");

        /// <summary>
        /// 奖池第 index 项的首次必出已触发
        /// </summary>
        public bool CheckFirstItemGuard(int index) => s_FirstItemGuard.Check(this, index);

        public void SetFirstItemGuard(int index) => s_FirstItemGuard.Set(this, index, true);

        /// <summary>
        /// 奖池第 no - 1 项距上次抽中的抽数
        /// </summary>
        public int GetDrawTimes(int no) => s_DrawTimes.Get(this, no);

        public void SetDrawTimes(int no, int times) => s_DrawTimes.Set(this, no, times);

        /// <summary>
        /// 累计次数奖励：总抽数达到 times
        /// </summary>
        public override bool IsFinish(int times) => this.ProgValue3 >= times;
    }
}
