/*
 * Checks a star's upgrade condition: a null config fails, otherwise the player's score for the job
 * must be at least NeedScore.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 星的升级条件
    /// </summary>
    public static class ZodiacAttrConfigSystem
    {
        /// <summary>
        /// 该职业的图鉴分达到 NeedScore
        /// </summary>
        public static bool CheckAttrTask(this ZodiacAttrConfig self, Player player, UnitJob job)
        {
            return self != null && player.GetUnitJobScore(job) >= self.NeedScore;
        }
    }
}
