/*
 * A theme module whose fresh period data is a RallyRushData holding Theme_RallyRush.Rounds random
 * seeds, one per round.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 集结冲刺的全服数据模块：新的一期生成 30 轮比赛的种子
    /// </summary>
    public class RallyRushModule : ThemeModule
    {
        protected override ThemeModuleData CreateData()
        {
            int[] seeds = new int[Theme_RallyRush.Rounds];
            for (int i = 0; i < seeds.Length; i++)
            {
                // Next(1, int.MaxValue) yields 1 to int.MaxValue - 1, so no seed is ever 0.
                seeds[i] = RandomX.I.Next(1, int.MaxValue);
            }
            return new RallyRushData { Seeds = seeds };
        }

        /// <summary>
        /// The as-cast returns null when the working data is not a RallyRushData.
        /// </summary>
        public RallyRushData GetWorking(int id) => this.GetWorkingData(id) as RallyRushData;
    }
}
