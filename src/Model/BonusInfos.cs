using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一批奖励（同一道具的数量合并）
    /// </summary>
    public class BonusInfos
    {
        private readonly List<BonusInfo> m_Infos = new List<BonusInfo>();

        public static BonusInfos Create() => new BonusInfos();

        public bool IsEmpty => this.m_Infos.Count == 0;

        public void Add(BonusInfo info)
        {
            BonusInfo same = this.m_Infos.Find(b => b.ClassId == info.ClassId);
            if (same != null)
            {
                same.Amount += info.Amount;
                return;
            }
            this.m_Infos.Add(BonusInfo.Build(info.ClassId, info.Amount));
        }

        public List<BonusInfo> Export() => new List<BonusInfo>(this.m_Infos);
    }
}
