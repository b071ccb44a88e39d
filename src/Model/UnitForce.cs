namespace ETModel
{
    /// <summary>
    /// 单位阵营：暗影单位单独抽取与保底
    /// </summary>
    public enum UnitForce
    {
        Normal = 0,
        Dimming = 1,
    }
}
