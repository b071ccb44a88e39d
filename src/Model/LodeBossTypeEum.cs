namespace ETModel
{
    /// <summary>
    /// 矿场首领的类型
    /// </summary>
    public enum LodeBossTypeEum
    {
        None = 0,
        Boss = 1,
    }
}
