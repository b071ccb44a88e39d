/*
 * Keeps per-cell node records keyed by index. GetNode reuses a record only if its Level matches;
 * otherwise it creates one through New under the index text and sets its Level.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图节点
    /// </summary>
    public class DiceMapNodeContainer : DContainer<DiceMapNodeEns>
    {
        /// <summary>
        /// 本章某格的节点；没有或是上一章的则新建
        /// </summary>
        public DiceMapNodeEns GetNode(int level, int index)
        {
            DiceMapNodeEns node = this.Get(index);
            if (node == null || node.Level != level)
            {
                node = (DiceMapNodeEns)this.New(index.ToString(), null);
                node.Level = level;
            }
            return node;
        }
    }
}
