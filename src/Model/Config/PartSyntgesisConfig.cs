namespace ETModel
{
    /// <summary>
    /// 组件合成：NeedPart 个旧组件加 NeedItemValue 个 NeedItem 合成一个 NewQulaty 品质的 UnitId
    /// </summary>
    public class PartSyntgesisConfig : IConfig
    {
        public int Id { get; set; }
        public int UnitId { get; set; }
        public int NewQulaty { get; set; }
        public int NeedPart { get; set; }
        public int NeedItem { get; set; }
        public int NeedItemValue { get; set; }
    }

    public class PartSyntgesisConfigCategory : ConfigCategory<PartSyntgesisConfigCategory, PartSyntgesisConfig>
    {
    }
}
