namespace ETModel
{
    /// <summary>
    /// 普通英雄单位存档的类型，取值与 UnitType 相同
    /// </summary>
    public enum EnumUnitType
    {
        Hero = ETHotfix.UnitType.Hero,
    }
}
