/*
 * Derives star counts and attributes for a hero spirit plan by walking every hero spirit config
 * and looking up that plan's entry, with a missing entry counting as zero stars; it also records
 * chapter reset times and item use per plan.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英魂方案的星数与属性汇总
    /// </summary>
    public static class HeroSpiritContainerSystem
    {
        public static HeroSpiritEns GetEns(this HeroSpiritContainer self, int plan, int configId)
        {
            // The entry id is built from plan and config id together, so the same spirit has a
            // separate entry in each plan.
            return self.Get((long)HeroSpiritEns.GetEnsId(plan, configId));
        }

        /// <summary>
        /// 方案的总星数
        /// </summary>
        public static int GetTotalAchieve(this HeroSpiritContainer self, int plan)
        {
            int sum = 0;
            // Adds up the per-chapter totals, so every configured spirit is covered.
            foreach (int star in self.GetChapterAchieveDict(plan).Values)
            {
                sum += star;
            }
            return sum;
        }

        /// <summary>
        /// 方案各章节的星数
        /// </summary>
        public static Dictionary<int, int> GetChapterAchieveDict(this HeroSpiritContainer self, int plan)
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            foreach (HeroSpiritConfig config in HeroSpiritConfigCategory.Instance.Values)
            {
                int star = self.GetEns(plan, config.Id)?.Star ?? 0;
                // Spirits in the same chapter add up: two chapter 1 spirits with 2 and 3 stars
                // give dict[1] = 5, and a chapter whose spirits have no entries still appears with
                // 0.
                dict[config.Chapter] = dict.GetValueOrDefault(config.Chapter) + star;
            }
            return dict;
        }

        /// <summary>
        /// 方案的属性：每个英魂 星数 × AttrValue
        /// </summary>
        public static DData GetTotalAttr(this HeroSpiritContainer self, int plan)
        {
            DData attrs = new DData();
            foreach (HeroSpiritConfig config in HeroSpiritConfigCategory.Instance.Values)
            {
                int star = self.GetEns(plan, config.Id)?.Star ?? 0;
                // Spirits with no stars, no attribute, or marked disabled are skipped; spirits
                // sharing an Attr add into one key, so AttrValue 10 at 3 stars adds 30.
                if (star > 0 && config.Attr != null && !config.Disable)
                {
                    attrs.AddFix64(config.Attr, config.AttrValue * star);
                }
            }
            return attrs;
        }

        public static void SetChapterResetTime(this HeroSpiritInfo self, int chapter, int time)
        {
            DData times = self.ChapterResetTimes ?? new DData();
            times.SetInt(chapter.ToString(), time);
            self.ChapterResetTimes = times;
        }

        /// <summary>
        /// 记下方案 plan 用掉的道具
        /// </summary>
        public static void AddPlanItemUse(this HeroSpiritInfo self, int plan, int itemId, int num)
        {
            DData plans = self.PlanItemUses ?? new DData();
            // Nested table of plan to item id to count; both levels are created on first use and
            // written back so a fresh table gets stored.
            DData items = plans.QueryData(plan.ToString()) ?? new DData();
            items.AddInt(itemId.ToString(), num);
            plans.SetData(plan.ToString(), items);
            self.PlanItemUses = plans;
        }

        /// <summary>
        /// 英魂星数或激活变了：重算英魂属性
        /// </summary>
        public static void AfterEnsRefresh(this HeroSpiritEns self)
        {
            self.Domain.CultivateData.RefreshHeroSpirit();
        }
    }
}
