/*
 * Numbered condition kinds for global attributes, running without gaps from 1 to 38 with None at
 * 0. The numbers are also stored as the record subtype, so each value's number has to stay fixed.
 */
namespace ETModel
{
    /// <summary>
    /// 全局属性（收藏品加成）的条件类型；也是 GlobalAttr 记录的子类型
    /// </summary>
    public enum GlobalAttrRequire
    {
        None = 0,
        PassSecretMap = 1,
        PassChapter = 2,
        MaxPower = 3,
        PurpleCollect = 4,
        OrangeCollect = 5,
        RedCollect = 6,
        CollectDegree = 7,
        GetShape = 8,
        PassTowerLevel = 9,
        LadderBattle = 10,
        GainMiner = 11,
        UnclokSite = 12,
        PassLevel = 13,
        ReinforcementsSite = 14,
        LoginDay = 15,
        OpenExploreBox = 16,
        OpenLowBox = 17,
        OpenHighBox = 18,
        OpneDiamondBox = 19,
        OpenHeroUpgradeBox = 20,
        /// <summary>
        /// DrawUnit and ElementHero sit between the box counters and the Gain run.
        /// </summary>
        DrawUnit = 21,
        ElementHero = 22,
        StrengthEquip = 23,
        /// <summary>
        /// The Gain values from 24 to 38 form one contiguous run, one for each kind named after
        /// Gain.
        /// </summary>
        GainSummoner = 24,
        GainMage = 25,
        GainArcher = 26,
        GainGuardian = 27,
        GainCharge = 28,
        GainDemigod = 29,
        GainHuman = 30,
        GainDemon = 31,
        GainElf = 32,
        GainDarkin = 33,
        GainMachinery = 34,
        GainOtherWorld = 35,
        GainTurret = 36,
        GainArmor = 37,
        GainAmplifier = 38,
    }
}
