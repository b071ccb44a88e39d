/*
 * Gives per-VIP-level charge buffs and one attribute bonus, keyed by Id as the VIP level; the
 * category adds no lookups.
 */
namespace ETModel
{
    /// <summary>
    /// VIP 等级（Id）带来的战斗加成，TeamTypes 为空时对所有队伍生效
    /// </summary>
    public class VipConfig : IConfig
    {
        public int Id { get; set; }

        public Fix64 ChargeBuff { get; set; }

        public Fix64 ChargeDecBuff { get; set; }

        public int[] TeamTypes { get; set; }

        /// <summary>
        /// 该 VIP 等级给的属性
        /// </summary>
        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class VipConfigCategory : ConfigCategory<VipConfigCategory, VipConfig>
    {
    }
}
