/*
 * Holds the assigned ids in two int arrays and, in Balance, turns elapsed time into produced items
 * by summing the Worth of every assigned id from the second config category. Production is tracked
 * in item-seconds: whole units move into ProgValue and the remainder carries over in BalanceValue.
 * Because Balance applies the current arrays to the whole interval since the last run, it must run
 * before Normal or Thrones change so the old assignment is credited up to now.
 */
namespace ETModel
{
    /// <summary>
    /// 志向：派驻的图纸（Normal）与王座（Thrones）按各自配置的 Worth 每小时产出活动道具，累计在 ProgValue，不足一份的余量在 BalanceValue
    /// </summary>
    public class ThemeAssign : Theme
    {
        public ThemeAssign(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public int[] Normal { get => this.m_Data.QueryIntArray("Normal"); set => this.Set("Normal", value); }

        public int[] Thrones { get => this.m_Data.QueryIntArray("Thrones"); set => this.Set("Thrones", value); }

        /// <summary>
        /// 不足一份的产出（份数 × 3600）
        /// </summary>
        public int BalanceValue { get => this.m_Data.QueryInt("BalanceValue"); set => this.Set("BalanceValue", value); }

        /// <summary>
        /// 上次结算时间
        /// </summary>
        public int BalanceTime { get => this.m_Data.QueryInt("BalanceTime"); set => this.Set("BalanceTime", value); }

        /// <summary>
        /// 可派驻项的配置（按图纸或王座 id）
        /// </summary>
        public ThemeConfigCategory GetGroupCategory() => this.GetConfig().GetCategory2<ThemeConfigCategory>();

        /// <summary>
        /// 把上次结算以来的产出计入 ProgValue（第一次结算只开始计时）；不强制时同一秒内不重复结算
        /// </summary>
        public void Balance(bool force = false)
        {
            int now = DateMgr.Game.Now;
            // An unset BalanceTime only starts the clock. Without force, a clock already at or
            // after now returns with nothing credited.
            if (this.BalanceTime <= 0 || !force && this.BalanceTime >= now)
            {
                this.BalanceTime = this.BalanceTime <= 0 ? now : this.BalanceTime;
                return;
            }

            ThemeConfigCategory category = this.GetGroupCategory();
            long speed = 0;
            // Either array may be null, and an id with no config adds 0 to the hourly rate.
            foreach (int[] group in new[] { this.Normal, this.Thrones })
            {
                for (int i = 0; group != null && i < group.Length; i++)
                {
                    speed += category.GetConfig(group[i])?.Worth ?? 0;
                }
            }

            // Hourly rate times seconds elapsed, computed in long to avoid int overflow. E.g.
            // Worth 30 + 60 = 90, 100 s elapsed and BalanceValue 3000 give 12000, so ProgValue
            // rises by 3 and BalanceValue becomes 1200.
            long total = this.BalanceValue + speed * (now - this.BalanceTime);
            this.ProgValue += (int)(total / 3600);
            this.BalanceValue = (int)(total % 3600);
            this.BalanceTime = now;
        }
    }
}
