/*
 * Fortress level rows keyed by level, each holding, as a long, the experience needed for the next
 * level.
 */
namespace ETModel
{
    /// <summary>
    /// 堡垒等级：Id 为等级，Exp 为升到下一级所需经验
    /// </summary>
    public class PlayerLevelConfig : IConfig
    {
        public int Id { get; set; }

        public long Exp { get; set; }
    }

    public class PlayerLevelConfigCategory : ConfigCategory<PlayerLevelConfigCategory, PlayerLevelConfig>
    {
    }
}
