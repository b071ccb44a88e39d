/*
 * Config rows for balance test growth profiles, each fixing levels and qualities for castle,
 * guard, charger, three parts, holy item and awakening; base lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 平衡测试的养成档：城堡、英灵、先锋的等级与品质，三部件品质，圣物与觉醒等级
    /// </summary>
    public class HeroBattleTestLevelConfig : IConfig
    {
        public int Id { get; set; }
        public int CastleLv;
        public int GuardLv;
        public int ChargerLv;
        public int GuardQuality;
        public int ChargerQuality;
        public int ArmyQuality;
        public int ArmorQuality;
        public int TurretQuality;
        public int HolyItemLv;
        public int AwakenLv;
    }

    public class HeroBattleTestLevelConfigCategory : ConfigCategory<HeroBattleTestLevelConfigCategory, HeroBattleTestLevelConfig>
    {
    }
}
