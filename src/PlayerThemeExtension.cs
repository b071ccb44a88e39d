/*
 * Scores a player's RallyRush bets for every round closed since the last settlement against seeded
 * draws. It reports the hit count to the theme module once per batch of newly closed rounds.
 */
using ETModel;

namespace ETHotfix
{
    public static class PlayerThemeExtension
    {
        /// <summary>
        /// 结算已截止各轮的竞猜：比赛种子决定获胜的号码（1..8），押中一轮得 1 分，计入全服模块与活动进度
        /// </summary>
        public static async ETTask LoadRallyRushOpposite(this Player self, RallyRush theme, ChainTimer timer)
        {
            RallyRushModule module = SingleComponent<ThemeComponent>.Instance.GetModule<RallyRushModule>(nameof(RallyRush));
            int taken = RallyRushState.GetRound(timer.State);
            int settled = theme.GetInt("Settled");
            int score = 0;
            for (int round = settled + 1; round <= taken; round++)
            {
                int bet = theme.GetBetting(round);
                // Each round's draw is rebuilt from the module's match seed, so settling again
                // yields the same winner. A bet of 0 never scores.
                if (bet > 0 && bet == RandomX.Get(module.GetMatchSeed(theme.ID, round)).Next(8) + 1)
                {
                    score++;
                }
            }
            if (taken > settled)
            {
                // Settled is advanced before Balance, so a later call only scores rounds after
                // taken.
                theme.SetInt("Settled", taken);
                module.Balance(self.Role, theme.ID, theme.StartTime, score);
            }
            await ETTask.CompletedTask;
        }
    }
}
