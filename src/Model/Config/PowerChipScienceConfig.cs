/*
 * Rows keyed by PowerChipScience level, each granting one named player attribute with a Fix64
 * value. The category adds no extra lookups.
 */
namespace ETModel
{
    /// <summary>
    /// PowerChipScience 等级给的玩家属性
    /// </summary>
    public class PowerChipScienceConfig : IConfig
    {
        public int Id { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }
    }

    public class PowerChipScienceConfigCategory : ConfigCategory<PowerChipScienceConfigCategory, PowerChipScienceConfig>
    {
    }
}
