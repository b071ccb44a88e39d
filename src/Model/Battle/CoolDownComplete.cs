namespace ETHotfix
{
    /// <summary>
    /// 冷却完成
    /// </summary>
    public delegate void CoolDownComplete(CoolDownInfo info);
}
