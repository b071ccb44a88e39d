/*
 * Config rows giving, for each material id, the exp it grants and the gold each unit costs; base
 * lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 强化、觉醒材料：Id 为材料（道具或装备）id，给的经验与每份消耗的金币
    /// </summary>
    public class EquipExpConfig : IConfig
    {
        public int Id { get; set; }

        public int Exp { get; set; }

        public int Gold { get; set; }
    }

    public class EquipExpConfigCategory : ConfigCategory<EquipExpConfigCategory, EquipExpConfig>
    {
    }
}
