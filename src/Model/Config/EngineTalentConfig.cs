/*
 * Config rows for engine talents, holding only an id and using the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 引擎天赋
    /// </summary>
    public class EngineTalentConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class EngineTalentConfigCategory : ConfigCategory<EngineTalentConfigCategory, EngineTalentConfig>
    {
    }
}
