namespace ETModel
{
    /// <summary>
    /// 装备合成：Id 为合成出的装备，用 3 件 Item 装备与 Gold 金币
    /// </summary>
    public class EquipComposeConfig : IConfig
    {
        public int Id { get; set; }

        public int Item { get; set; }

        public int Gold { get; set; }
    }

    public class EquipComposeConfigCategory : ConfigCategory<EquipComposeConfigCategory, EquipComposeConfig>
    {
    }
}
