/*
 * Throne rows with a quality and a skill id; the category adds no lookups.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 王座
    /// </summary>
    public class ThroneConfig : IConfig
    {
        public int Id { get; set; }
        public int Quality;
        public int Skill;
    }

    public class ThroneConfigCategory : ConfigCategory<ThroneConfigCategory, ThroneConfig>
    {

    }
}
