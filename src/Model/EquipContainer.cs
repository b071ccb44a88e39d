namespace ETModel
{
    /// <summary>
    /// 背包里的装备
    /// </summary>
    public class EquipContainer : DContainer<EquipEns>
    {
    }
}
