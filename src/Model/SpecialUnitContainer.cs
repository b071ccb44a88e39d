namespace ETModel
{
    /// <summary>
    /// 特殊单位（家园守卫、迷宫、活动借用的英雄等），按 UnitEns.Type 区分
    /// </summary>
    public class SpecialUnitContainer : DContainer<UnitEns>
    {
    }
}
