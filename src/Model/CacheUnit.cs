namespace ETModel
{
    /// <summary>
    /// 按配置 id 查到的一个英雄单位
    /// </summary>
    public class CacheUnit
    {
        public UnitEns Unit;
    }
}
