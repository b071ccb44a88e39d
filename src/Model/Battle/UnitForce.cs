namespace ETHotfix
{
    /// <summary>
    /// 单位势力：暗影单位单独抽取与保底
    /// </summary>
    public enum UnitForce
    {
        None = 0,
        Dimming = 1,
    }
}
