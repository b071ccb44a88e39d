/*
 * Collects string constants used as keys when building and reading DData entries, so writers and
 * readers share one spelling. num and Num hold the same text and therefore name the same entry.
 * Keys are matched case-sensitively, so "ActorId" differs from any lowercase spelling.
 */
namespace ETModel
{
    /// <summary>
    /// 数据里常用的键
    /// </summary>
    public static class DKey
    {
        /// <summary>
        /// 数量
        /// </summary>
        public const string num = "num";

        public const string ID = "id";

        public const string No = "no";

        public const string Num = "num";

        public const string Round = "round";

        public const string Seed = "seed";

        public const string List = "list";

        public const string Bonus = "bonus";

        public const string Rank = "rank";

        public const string Diamond = "diamond";

        public const string WT = "wt";

        public const string Opponent = "opponent";

        public const string Team = "team";

        public const string Weaken = "weaken";

        public const string ResultDb = "resultDb";

        public const string LogDb = "logDb";

        public const string Stat = "stat";

        public const string ActorId = "ActorId";

        public const string SVer = "sver";

        public const string Guid = "guid";

        public const string Role = "role";

        public const string Continue = "continue";

        public const string Finish = "finish";

        public const string Day = "day";
    }
}
