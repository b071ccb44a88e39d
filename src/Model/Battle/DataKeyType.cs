namespace ETHotfix
{
    /// <summary>
    /// 属性组键的类别（AttrType.BuildKey 的前段）
    /// </summary>
    public enum DataKeyType
    {
        Skill = 100,
    }
}
