/*
 * Rows keyed by PowerChip level, each granting one named player attribute with a Fix64 value. The
 * category adds no lookups.
 */
namespace ETModel
{
    /// <summary>
    /// PowerChip 等级给的玩家属性
    /// </summary>
    public class PowerChipConfig : IConfig
    {
        public int Id { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class PowerChipConfigCategory : ConfigCategory<PowerChipConfigCategory, PowerChipConfig>
    {
    }
}
