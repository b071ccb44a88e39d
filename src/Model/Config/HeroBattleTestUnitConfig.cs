/*
 * Config rows listing guard and charger candidates for balance tests, each with an optional fixed
 * slot; base lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 平衡测试的候选单位：英灵与先锋（Slot 大于 0 时固定在该位置，否则参与组合）
    /// </summary>
    public class HeroBattleTestUnitConfig : IConfig
    {
        public int Id { get; set; }
        public int GuardId;
        public int GuardSlot;
        public int ChargerId;
        public int ChargerSlot;
    }

    public class HeroBattleTestUnitConfigCategory : ConfigCategory<HeroBattleTestUnitConfigCategory, HeroBattleTestUnitConfig>
    {
    }
}
