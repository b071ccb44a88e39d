/*
 * Collects the items granted in one batch. Plain items (IID 0) are merged into one entry per class
 * id by summing their amounts, while each instance with an IID keeps its own entry. Export turns
 * the list into keyed data and can empty it afterwards.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一批获得记录：同一道具的数量合并，实例各占一条
    /// </summary>
    public class RewardInfos
    {
        public readonly List<RewardInfo> Rewards = new List<RewardInfo>();

        public void Add(int classId, int amount)
        {
            foreach (RewardInfo info in this.Rewards)
            {
                // Only entries without an instance id are merged. For example, Add(5, 10) then
                // Add(5, 3) leaves one entry for class 5 with amount 13.
                if (info.IID == 0 && info.ClassId == classId)
                {
                    info.Amount += amount;
                    return;
                }
            }
            this.Rewards.Add(RewardInfo.Create(0, classId, amount));
        }

        public void Add(long iid, int classId, int amount)
        {
            this.Add(RewardInfo.Create(iid, classId, amount));
        }

        public void Add(RewardInfo info)
        {
            if (info.IID == 0)
            {
                this.Add(info.ClassId, info.Amount);
                return;
            }
            this.Rewards.Add(info);
        }

        /// <summary>
        /// 导出：键为实例 UID 或道具 id；clear 为真时导出后清空
        /// </summary>
        public DData Export(bool clear)
        {
            DData data = new DData(this.Rewards.Count);
            foreach (RewardInfo info in this.Rewards)
            {
                // A stacked entry whose amounts sum to zero is left out of the export.
                if (info.IID == 0 && info.Amount == 0)
                {
                    continue;
                }
                data.Set(info.IID != 0 ? info.IID.UID() : info.ClassId.ToString(), info.Export());
            }
            if (clear)
            {
                this.Rewards.Clear();
            }
            return data;
        }
    }
}
