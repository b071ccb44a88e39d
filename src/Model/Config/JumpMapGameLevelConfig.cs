/*
 * Jump game star rows reuse the mini-game level row and category unchanged, including GetConfigs
 * by level.
 */
namespace ETModel
{
    /// <summary>
    /// 跳一跳的星星
    /// </summary>
    public class JumpMapGameLevelConfig : MiniGameLevelConfig
    {
    }

    public class JumpMapGameLevelConfigCategory : MiniGameLevelConfigCategory<JumpMapGameLevelConfigCategory, JumpMapGameLevelConfig>
    {
    }
}
