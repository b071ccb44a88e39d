namespace ETModel
{
    /// <summary>
    /// 单位元素属性
    /// </summary>
    public enum UnitAttrType
    {
        None = 0,
    }
}
