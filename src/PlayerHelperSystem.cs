/*
 * Reads a level's experience requirement from the level config table, turning a missing or
 * non-positive entry into an unreachable threshold.
 */
using ETModel;

namespace ETHotfix
{
    public static class PlayerHelperSystem
    {
        /// <summary>
        /// level 级升到下一级所需的经验；已是最高级时无法再升（long.MaxValue）
        /// </summary>
        public static long GetPlayerExp(this PlayerHelper self, int level)
        {
            PlayerLevelConfig config = PlayerLevelConfigCategory.Instance.Get(level);
            return config == null || config.Exp <= 0 ? long.MaxValue : config.Exp;
        }
    }
}
