/*
 * Reuses the mini-game level config and category unchanged for the 2048 difficulty rows.
 */
namespace ETModel
{
    /// <summary>
    /// 美味 2048 各难度的星星
    /// </summary>
    public class YummySynthesisLevelConfig : MiniGameLevelConfig
    {
    }

    public class YummySynthesisLevelConfigCategory : MiniGameLevelConfigCategory<YummySynthesisLevelConfigCategory, YummySynthesisLevelConfig>
    {
    }
}
