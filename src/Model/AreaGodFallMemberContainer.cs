/*
 * Members live in a guid-keyed dictionary, which is the source of truth, and in a separate List
 * that is only a snapshot sorted by score. The list goes stale after NewMember until
 * RefreshMembers rebuilds it, and Clear empties both.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 神之陨落的全部成员；Members 为最近一次刷新时按积分从高到低排好的成员
    /// </summary>
    public class AreaGodFallMemberContainer
    {
        private readonly Dictionary<string, AreaGodFallMember> m_Members = new Dictionary<string, AreaGodFallMember>();

        public List<AreaGodFallMember> Members { get; } = new List<AreaGodFallMember>();

        public int Count => this.m_Members.Count;

        public IEnumerable<AreaGodFallMember> Values => this.m_Members.Values;

        public AreaGodFallMember GetMember(string guid)
        {
            // A null guid returns null instead of letting the dictionary throw, and an unknown
            // guid also gives null.
            return guid != null && this.m_Members.TryGetValue(guid, out AreaGodFallMember member) ? member : null;
        }

        public AreaGodFallMember NewMember(string guid, int state, int score)
        {
            AreaGodFallMember member = new AreaGodFallMember { Guid = guid, JoinState = state, Score = score };
            // Indexer assignment means a repeated guid silently replaces the earlier member and
            // its score, where Add would throw.
            this.m_Members[guid] = member;
            return member;
        }

        /// <summary>
        /// 按积分重排成员；newMatch 时清掉上一次匹配到的对手
        /// </summary>
        public void RefreshMembers(bool newMatch)
        {
            this.Members.Clear();
            this.Members.AddRange(this.m_Members.Values);
            // Comparing b to a sorts in descending order, e.g. scores 5, 9, 7 become 9, 7, 5.
            // List.Sort is not stable, so members with equal scores can come out in any order.
            this.Members.Sort((a, b) => b.Score.CompareTo(a.Score));
            if (newMatch)
            {
                foreach (AreaGodFallMember member in this.Members)
                {
                    member.Enemy1 = new DData();
                    member.Enemy2 = new DData();
                }
            }
        }

        public void Clear()
        {
            this.m_Members.Clear();
            this.Members.Clear();
        }
    }
}
