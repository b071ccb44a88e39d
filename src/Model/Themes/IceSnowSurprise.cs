/*
 * Raises progress by the spent amount, then collects the bonuses of every unclaimed tier whose
 * condition is now met and marks those tiers claimed.
 */
namespace ETModel
{
    /// <summary>
    /// 烟火大会惊喜：消耗爆竹累计进度（ProgValue），达到各档 Cond 时给该档奖励
    /// </summary>
    public class IceSnowSurprise : Theme
    {
        public IceSnowSurprise(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public BonusInfos GetSurpriseBonus(int item, int amount)
        {
            BonusInfos bonus = BonusInfos.Create();
            // Progress is raised before the scan, so one call can unlock several tiers. Example:
            // Cond 10 and 20 with progress 5 plus 20 claims both.
            this.ProgValue += amount;
            foreach (ThemeConfig config in this.GetConfigs().Values)
            {
                // Rows with No 0 or below are skipped, and claimed tiers are never paid twice.
                if (config.No > 0 && !this.IsBonused(config.No) && this.ProgValue >= config.Cond)
                {
                    this.SetBonused(config.No, true);
                    foreach (BonusInfo info in config.GetBonusInfos())
                    {
                        bonus.Add(info);
                    }
                }
            }
            return bonus;
        }

        /// <summary>
        /// The enum overload just casts the item to int.
        /// </summary>
        public BonusInfos GetSurpriseBonus(Prop item, int amount) => this.GetSurpriseBonus((int)item, amount);
    }
}
