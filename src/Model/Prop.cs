namespace ETModel
{
    /// <summary>
    /// 有名字的道具 id
    /// </summary>
    public enum Prop
    {
        /// <summary>
        /// 爆竹（烟火大会的惊喜奖励按它的消耗计）
        /// </summary>
        FireCracking = 1140,
    }
}
