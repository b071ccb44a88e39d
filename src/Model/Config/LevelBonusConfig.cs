/*
 * Level reward rows hold gold, diamonds, unit experience and item pairs. A category finds a row by
 * type plus level and counts main-line levels in order. EndInit builds a main-line list sorted by
 * chapter and then level. GetMainLevelCount reads that list, so EndInit must run before it is
 * called.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 关卡与奖励：Id 为关卡类型（LevelType）加层数；主线关卡另有章与节
    /// </summary>
    public class LevelBonusConfig : IConfig
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public int Chapter { get; set; }

        public int Level { get; set; }

        public int Gold { get; set; }

        public int Diamond { get; set; }

        public int UnitExp { get; set; }

        /// <summary>
        /// 其他奖励：物品 id 与数量成对
        /// </summary>
        public int[] Items { get; set; }

        public List<BonusInfo> GetBonusInfos()
        {
            List<BonusInfo> infos = new List<BonusInfo>();
            // Walks Items two at a time as (id, amount). A null array or a trailing unpaired id is
            // skipped, so [101, 5, 102] yields one bonus of 5 of item 101.
            for (int i = 0; this.Items != null && i + 1 < this.Items.Length; i += 2)
            {
                BonusInfo info = BonusInfo.Build(this.Items[i]);
                info.Amount = this.Items[i + 1];
                infos.Add(info);
            }
            return infos;
        }
    }

    public class LevelBonusConfigCategory : ConfigCategory<LevelBonusConfigCategory, LevelBonusConfig>
    {
        private List<LevelBonusConfig> m_MainLevels;

        protected override void EndInit()
        {
            // Keeps only rows with Type equal to LevelType.Main, ordered by chapter and then
            // level.
            this.m_MainLevels = this.Values.Where(c => c.Type == (int)LevelType.Main).OrderBy(c => c.Chapter).ThenBy(c => c.Level).ToList();
        }

        /// <summary>
        /// The row id is the type value plus the floor, so type 50000 with level 3 reads row 50003.
        /// </summary>
        public LevelBonusConfig GetConfig(int type, int level) => this.Get(type + level);

        /// <summary>
        /// 主线中排在第 chapter 章第 level 关之前的关卡数（include 时连同这一关）
        /// </summary>
        public int GetMainLevelCount(int chapter, int level, bool include)
        {
            // Counts every level in earlier chapters plus earlier levels in the same chapter. With
            // five levels per chapter, chapter 2 level 3 gives 5 + 2 = 7, or 8 with include.
            return this.m_MainLevels.Count(c => c.Chapter < chapter || c.Chapter == chapter && (c.Level < level || include && c.Level == level));
        }
    }
}
