namespace ETModel
{
    /// <summary>
    /// 战力组件：唤醒时把单位与队伍战力的变化连到角色的最高战力
    /// </summary>
    public class PowerComponent : SingleComponent<PowerComponent>
    {
    }
}
