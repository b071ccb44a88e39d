/*
 * Config rows for commander handbook chapters: unlocked slot, granted unit, unlocked feature and
 * an optional second reward.
 */
namespace ETModel
{
    /// <summary>
    /// 指挥官手册的一章：完成时解锁的槽位（AnimId）、给的单位、解锁的功能；RewordType2 为 1 时 Value2 为 [道具, 数量]
    /// </summary>
    public class HandBookDataConfig : IConfig
    {
        public int Id { get; set; }

        public int AnimId { get; set; }

        public int AddUnit { get; set; }

        public int UnlockKind { get; set; }

        public int RewordType2 { get; set; }

        /// <summary>
        /// The empty default means a chapter without a second reward reads as empty, not null.
        /// </summary>
        public int[] Value2 { get; set; } = new int[0];
    }

    public class HandBookDataConfigCategory : ConfigCategory<HandBookDataConfigCategory, HandBookDataConfig>
    {
    }
}
