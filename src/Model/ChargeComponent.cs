namespace ETModel
{
    /// <summary>
    /// 充值：没有计费服务，只有记在角色上的返利
    /// </summary>
    public class ChargeComponent : SingleComponent<ChargeComponent>
    {
    }
}
