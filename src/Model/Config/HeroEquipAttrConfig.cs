/*
 * Config rows for hero equipment attributes: parallel arrays of attribute keys, base values and
 * growth, plus star, awaken and gem bonus percents.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄装备属性（Id 为装备）：各属性基础值与每级成长，星级/突破/宝石每级加成的百分数
    /// </summary>
    public class HeroEquipAttrConfig : IConfig
    {
        public int Id { get; set; }
        /// <summary>
        /// The empty defaults keep the arrays non-null for rows that leave them out.
        /// </summary>
        public string[] Attrs = new string[0];
        public int[] Values = new int[0];
        public int[] Grows = new int[0];
        public int StarUp;
        public int AwakeUp;
        public int StoneUp;
    }

    public class HeroEquipAttrConfigCategory : ConfigCategory<HeroEquipAttrConfigCategory, HeroEquipAttrConfig>
    {
    }
}
