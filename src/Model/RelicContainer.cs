namespace ETModel
{
    /// <summary>
    /// 角色拥有的遗物
    /// </summary>
    public class RelicContainer : DContainer<RelicEns>
    {
    }
}
