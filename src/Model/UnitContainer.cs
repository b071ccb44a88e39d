namespace ETModel
{
    /// <summary>
    /// 角色拥有的单位（英雄与组件）
    /// </summary>
    public class UnitContainer : DContainer<UnitEns>
    {
    }
}
