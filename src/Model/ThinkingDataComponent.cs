namespace ETModel
{
    /// <summary>
    /// 数据分析组件：存在时 TA 的事件才发给 SDK
    /// </summary>
    public class ThinkingDataComponent : SingleComponent<ThinkingDataComponent>
    {
    }
}
