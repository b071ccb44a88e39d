/*
 * Stores codes in a flag table keyed by index and allows joining while fewer entries exist than
 * GetMaxTimes.
 */
namespace ETModel
{
    /// <summary>
    /// 幸运码：完成任务后到 Area 服兑换幸运码（记在任务号下），每期最多兑换 GetMaxTimes() 个
    /// </summary>
    public class ThemeLuckyCode : Theme
    {
        private static readonly ThemeFlag s_Codes = new ThemeFlag("Codes");

        public ThemeLuckyCode(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public void SetCode(int index, int value) => s_Codes.Set(this, index, value);

        public int GetCode(int index) => s_Codes.Get(this, index);

        /// <summary>
        /// Counts the entries in the raw Codes data. With no data yet the count is 0, so joining is
        /// allowed whenever the maximum is positive.
        /// </summary>
        public bool CanJoin() => (this.GetReadOnlyData().QueryData("Codes")?.Count ?? 0) < this.GetMaxTimes();
    }
}
