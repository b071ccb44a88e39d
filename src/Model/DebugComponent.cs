namespace ETModel
{
    /// <summary>
    /// 调试与 GM 功能（GM 战斗、数据修复）的入口组件
    /// </summary>
    public class DebugComponent : SingleComponent<DebugComponent>
    {
    }
}
