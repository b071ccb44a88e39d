/*
 * Maps cell indices to nodes. MaxIndex is the node count, so it equals the highest index only when
 * indices run 1..Count without gaps. GetNode gives null for an unknown index, and GetKey gives 0
 * when the chapter lookup yields null.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一张骰子地图（config/DiceMap/Dice_{key}.json）：格子按 1..MaxIndex 编号，走完一圈回到 1
    /// </summary>
    public class DiceMapLvInfo
    {
        public Dictionary<int, DiceMapNodeInfo> Nodes { get; set; } = new Dictionary<int, DiceMapNodeInfo>();

        public int MaxIndex => this.Nodes.Count;

        public DiceMapNodeInfo GetNode(int index) => this.Nodes.TryGetValue(index, out DiceMapNodeInfo node) ? node : null;

        /// <summary>
        /// 章节使用的地图
        /// </summary>
        public static int GetKey(int chapter) => DiceMapLevelConfigCategory.Instance.Get(chapter)?.Map ?? 0;
    }
}
