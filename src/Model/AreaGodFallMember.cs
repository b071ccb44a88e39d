/*
 * Plain data for one god-fall entrant. Only Enemy1 and Enemy2 start non-null, so a fresh member's
 * enemy records can be read without a null check, while the three teams stay null until assigned.
 */
namespace ETModel
{
    /// <summary>
    /// 神之陨落的参赛成员：积分与段位、连胜连败、三支队伍，以及本子轮次匹配到的对手
    /// （Enemy1/Enemy2：{mteam 己方队伍, guid 对手或 robot, eteam 对手队伍, done 已战斗}）
    /// </summary>
    public class AreaGodFallMember
    {
        public string Guid { get; set; }

        public int Score { get; set; }

        public int JoinState { get; set; }

        public DData Team1 { get; set; }

        public DData Team2 { get; set; }

        public DData Team3 { get; set; }

        public int RankMajor { get; set; }

        public int RankMinor { get; set; }

        public int PrevRankMajor { get; set; }

        public int WinStreak { get; set; }

        public int LoseStreak { get; set; }

        /// <summary>
        /// AreaGodFallMemberContainer.RefreshMembers replaces both enemy records with an empty
        /// DData when it is called for a new match.
        /// </summary>
        public DData Enemy1 { get; set; } = new DData();

        public DData Enemy2 { get; set; } = new DData();
    }
}
