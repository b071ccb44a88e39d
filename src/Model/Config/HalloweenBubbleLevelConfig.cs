/*
 * Star config rows for the Halloween bubble mini game, reusing the shared mini game level row and
 * category.
 */
namespace ETModel
{
    /// <summary>
    /// 泡泡龙的星星
    /// </summary>
    public class HalloweenBubbleLevelConfig : MiniGameLevelConfig
    {
    }

    public class HalloweenBubbleLevelConfigCategory : MiniGameLevelConfigCategory<HalloweenBubbleLevelConfigCategory, HalloweenBubbleLevelConfig>
    {
    }
}
