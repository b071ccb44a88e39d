/*
 * Stores the chosen group number and, in IsGroupMutex, counts the distinct Group values across the
 * table. Only two or more distinct groups make them exclusive, so a table whose rows share one
 * group, or an empty table, returns false.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 连锁礼包：礼包分为几组互斥的链，玩家只能选一组
    /// </summary>
    public class ThemeChainGift : Theme
    {
        public ThemeChainGift(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// 选中的组（0 为未选）
        /// </summary>
        public int SelectGroup { get => this.m_Data.QueryInt("SelectGroup"); set => this.Set("SelectGroup", value); }

        /// <summary>
        /// 礼包分在不止一组时组间互斥
        /// </summary>
        public bool IsGroupMutex() => this.GetCategory().Values.Select(c => c.Group).Distinct().Count() > 1;
    }
}
