namespace ETModel
{
    /// <summary>
    /// 奖励来源：发奖的 magicType，特殊单位的存档类型
    /// </summary>
    public enum BonusScr
    {
        /// <summary>
        /// 主题关卡掉落
        /// </summary>
        ThemeDrop = 2,
        /// <summary>
        /// 新英雄活动借给玩家的英雄（特殊单位，存档类型 8）
        /// </summary>
        ThemeHeroPlay = 8,
    }
}
