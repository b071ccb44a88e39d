/*
 * Config rows for engine levels, holding only an id and using the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 引擎等级（每级可镶嵌晶体）
    /// </summary>
    public class EngineLevelConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class EngineLevelConfigCategory : ConfigCategory<EngineLevelConfigCategory, EngineLevelConfig>
    {
    }
}
