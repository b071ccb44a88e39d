/*
 * Adds ranking to the theme handler, with entries inserted per role under a rank date and bonuses
 * paid from a list of RankRecord.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 有排行榜的主题活动调度器：排行类型（ThemesConfig.RankType）、子类型为活动 id、按期（RankDate）分榜
    /// </summary>
    public interface IThemeRankHandler : IThemeHandler
    {
        string Name { get; }

        int RankType { get; }

        bool Support { get; }

        /// <summary>
        /// 活动当前阶段
        /// </summary>
        int Stage { get; }

        /// <summary>
        /// 本期榜单的日期
        /// </summary>
        long RankDate { get; }

        /// <summary>
        /// 现在是否可以上榜
        /// </summary>
        bool CheckRule();

        /// <summary>
        /// Maps a given rank date to the date the handler ranks under.
        /// </summary>
        long GetRankDate(long rankDate);

        /// <summary>
        /// Inserts a role's score into the board for the given date; callers pass RankDate or a
        /// value from GetRankDate.
        /// </summary>
        ETTask TryInsertAsync(Role role, long score, long rankDate);

        /// <summary>
        /// Pays rank bonuses to the records in list, given a time and the board date.
        /// </summary>
        void DoRankBonus(List<RankRecord> list, long time, long date);
    }
}
