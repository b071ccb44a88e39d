/*
 * Stores per-round bets in a fragment array and keeps the daily bet count and both coin balances
 * as plain integer fields. ExportEasy gathers all of them into one DData for the one-click panel.
 */
namespace ETModel
{
    /// <summary>
    /// 集结冲刺竞猜：30 轮，每轮押 1..8 号（Bettings）；每日前 6 次用普通竞猜币（BetCoin），之后用高级币（SeniorBetCoin）；
    /// DailyTimes 为已押的次数
    /// </summary>
    public class RallyRush : Theme
    {
        /// <summary>
        /// Rounds are addressed from 1 through Get and Set on the array this returns.
        /// </summary>
        public static readonly ThemeFragments Bettings = new ThemeFragments("Bettings", 4);

        public RallyRush(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public int DailyTimes { get => this.GetInt("DailyTimes"); set => this.Set("DailyTimes", value); }

        public int BetCoin { get => this.GetInt("BetCoin"); set => this.Set("BetCoin", value); }

        public int SeniorBetCoin { get => this.GetInt("SeniorBetCoin"); set => this.Set("SeniorBetCoin", value); }

        public int GetTotalBetCoin() => this.BetCoin + this.SeniorBetCoin;

        /// <summary>
        /// True when either balance is positive; which of the two coins is spent is not decided
        /// here.
        /// </summary>
        public bool HasBetCoin() => this.GetTotalBetCoin() > 0;

        public int GetBetting(int round) => Bettings.Get(this).Get(round);

        public void SetBetting(int round, int no)
        {
            FragmentArray32 bettings = Bettings.Get(this);
            bettings.Set(round, no);
        }

        /// <summary>
        /// 一键竞猜面板：各轮所押、已押次数与剩余竞猜币
        /// </summary>
        public DData ExportEasy()
        {
            FragmentArray32 bettings = Bettings.Get(this);
            // Thirty slots, one per round; slot round - 1 holds that round's bet, so round 1 goes
            // to list[0] and round 30 to list[29].
            int[] list = new int[30];
            for (int round = 1; round <= list.Length; round++)
            {
                list[round - 1] = bettings.Get(round);
            }
            // The panel receives the bets under list, the bet count under times, and the two
            // balances under coin and senior.
            return new DData("list", list, "times", this.DailyTimes, "coin", this.BetCoin, "senior", this.SeniorBetCoin);
        }
    }
}
