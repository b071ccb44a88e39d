/*
 * Craftsman level rows keyed by level, holding open skill slots and the cost to reach that level.
 */
namespace ETModel
{
    /// <summary>
    /// 工匠（城堡技能）等级：Id 为等级，开放的技能槽数，升到该级的花费
    /// </summary>
    public class ShapeFactoryConfig : IConfig
    {
        public int Id { get; set; }

        public int Slot { get; set; }

        public int Exp { get; set; }

        public int Gold { get; set; }

        public int Diamond { get; set; }
    }

    public class ShapeFactoryConfigCategory : ConfigCategory<ShapeFactoryConfigCategory, ShapeFactoryConfig>
    {
        /// <summary>
        /// Counts the rows loaded into the base category's m_Configs.
        /// </summary>
        public int Count => this.m_Configs.Count;
    }
}
