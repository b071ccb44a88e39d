namespace ETModel
{
    /// <summary>
    /// 永久记录的类型
    /// </summary>
    public enum TimelessType
    {
        /// <summary>
        /// 全局属性条件的进度（子类型为 GlobalAttrRequire）
        /// </summary>
        GlobalAttr = 1501,

        /// <summary>
        /// 各单位收集到的最高品质（子类型为单位 id）
        /// </summary>
        CollectedUnitQuality = 1527,

        /// <summary>
        /// 已获得过的单位（子类型为单位 id）
        /// </summary>
        GainedUnitKey = 1528,

        /// <summary>
        /// 各品质的单位数（子类型为品质）
        /// </summary>
        UnitQualityNum = 1529,

        /// <summary>
        /// 一次性发放的标记
        /// </summary>
        FlagCount = 1530,
    }
}
