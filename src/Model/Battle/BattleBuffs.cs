/*
 * Keeps a list of buff ids without duplicates: adding an id that is already present does nothing,
 * and removing deletes its single entry, or does nothing when the id is absent.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 单位常驻的 Buff（来自单位配置），上阵时加上
    /// </summary>
    public class BattleBuffs
    {
        public readonly List<int> BuffIds = new List<int>();

        public void RefreshAllBuff(int buffId, bool remove)
        {
            if (remove)
            {
                this.BuffIds.Remove(buffId);
            }
            else if (!this.BuffIds.Contains(buffId))
            {
                this.BuffIds.Add(buffId);
            }
        }
    }
}
