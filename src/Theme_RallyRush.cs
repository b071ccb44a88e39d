/*
 * Runs the RallyRush module and a round ChainTimer for the theme, and tops up each role's guessing
 * counters once per game day when that role syncs.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 集结冲刺：本期 30 轮比赛，每 StepTime 秒截止一轮的竞猜（Timer 的状态为已截止的轮数）；
    /// 每天给 6 个普通竞猜币，比赛种子在 RallyRush 模块
    /// </summary>
    public class Theme_RallyRush : Theme_Rank
    {
        public const int Rounds = 30;

        public const int DailyCoin = 6;

        public ChainTimer Timer { get; private set; }

        public override void Initialize(ThemesConfig config, bool reload)
        {
            base.Initialize(config, reload);
            SingleComponent<ThemeComponent>.Instance.GetModule(nameof(RallyRush)).Start(this);
            // Initialize can run again on reload, so the previous timer is disposed before the new
            // one replaces it; otherwise the old timer would be left undisposed.
            this.Timer?.Dispose();
            this.Timer = ChainTimer.Create(config.Name).SetTime(this.StartTime, this.EndTime).SetHandler(timer => { });
            for (int round = 1; round <= Rounds; round++)
            {
                // Node offsets are round × StepTime, so with StepTime 3600 round 1 sits at 3600
                // and round 30 at 108000.
                this.Timer.AddNode(round * config.StepTime, RallyRushState.GetRoundState(round));
            }
            this.Timer.Start();
        }

        /// <summary>
        /// 新的一天：竞猜次数清零，补足普通竞猜币
        /// </summary>
        public override void Sync(Role role)
        {
            base.Sync(role);
            // Day holds the day start time of the last reset, so any mismatch with today's start
            // means the day has rolled over and the counters are reset once.
            if (role.GetTheme(this.ID) is RallyRush theme && theme.GetInt("Day") != DateMgr.Game.GetDayStartTime())
            {
                theme.SetInt("Day", DateMgr.Game.GetDayStartTime());
                theme.DailyTimes = 0;
                theme.BetCoin = DailyCoin;
            }
        }
    }
}
