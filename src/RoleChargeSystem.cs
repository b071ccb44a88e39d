/*
 * Tells whether each timed card is active by comparing its stored expiry with a given time,
 * falling back to the game clock when that time is 0 or less. Also returns the VIP-level battle
 * buffs for a team type.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 充值带来的状态：月卡、季卡、特权卡与 VIP 战斗加成
    /// </summary>
    public static class RoleChargeSystem
    {
        /// <summary>
        /// 在 time（0 为现在）时月卡是否有效
        /// </summary>
        public static bool IsInMonthCard(this Role self, long time = 0)
        {
            // Expiry is exclusive: at exactly MonthCardTime the card counts as expired.
            return self.Charge.MonthCardTime > (time > 0 ? time : DateMgr.Game.Now);
        }

        public static bool IsInFantasyCard(this Role self, long time = 0)
        {
            return self.Charge.FantasyCardTime > (time > 0 ? time : DateMgr.Game.Now);
        }

        public static bool IsInSeasonCard(this Role self, long time = 0)
        {
            return self.Charge.SeasonCardTime > (time > 0 ? time : DateMgr.Game.Now);
        }

        /// <summary>
        /// 买过特权卡，且 now 未到特权截止时间 deadLine
        /// </summary>
        public static bool IsInFeatureCard(this Role self, int deadLine, int now)
        {
            // From the role it reads only whether the card was ever bought; the deadline check
            // uses the passed values alone.
            return self.Charge.FeatureCardTime > 0 && now < deadLine;
        }

        /// <summary>
        /// VIP 等级给该队伍的加成：(增伤, 减伤)
        /// </summary>
        public static (Fix64, Fix64) GetChargeBuff(this Role self, TeamType teamType)
        {
            VipConfig config = VipConfigCategory.Instance.Get(self.Charge.Level);
            // A missing VIP config gives no buff. A null or empty TeamTypes list applies the buff
            // to every team; otherwise the team type must appear in the list.
            if (config == null || config.TeamTypes != null && config.TeamTypes.Length > 0 && System.Array.IndexOf(config.TeamTypes, (int)teamType) < 0)
            {
                return (Fix64.zero, Fix64.zero);
            }
            return (config.ChargeBuff, config.ChargeDecBuff);
        }
    }
}
