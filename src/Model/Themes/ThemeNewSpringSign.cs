namespace ETModel
{
    /// <summary>
    /// 新春签到：第 day 天（从 0 起）领当天的奖励（配置 No = day + 1），错过的天用补签次数 Retroactive 补领；
    /// 签到天数达到阶段奖励的 Cond 可领阶段奖励（StepValue 以 Cond 记已领）
    /// </summary>
    public class ThemeNewSpringSign : Theme
    {
        public ThemeNewSpringSign(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        public static readonly ThemeFlag StepValue = new ThemeFlag("StepValue");

        public int Retroactive { get => this.m_Data.QueryInt("Retroactive"); set => this.Set("Retroactive", value); }

        /// <summary>
        /// day 是今天
        /// </summary>
        public bool CheckDailyReward(int day)
        {
            return day == (DateMgr.Game.GetDayStartTime() - DateMgr.Game.GetDayStartTime(this.StartTime)) / DateConstant.DAY_SECOND;
        }

        /// <summary>
        /// 已签到的天数达到 day
        /// </summary>
        public bool CheckStepReward(int day)
        {
            int signed = 0;
            foreach (ThemeConfig config in this.GetCategory().Values)
            {
                if (this.IsBonused(config.No))
                {
                    signed++;
                }
            }
            return day > 0 && signed >= day;
        }
    }
}
