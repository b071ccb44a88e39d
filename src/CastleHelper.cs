/*
 * Reads castle config, found by parsing the model string as a numeric id, to give node offsets,
 * node replacement units and child positions.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// 城堡模型的节点与子单位站位
    /// </summary>
    public class CastleHelper : SingleComponent<CastleHelper>
    {
        private static CastleConfig GetConfig(string model)
        {
            // A model string that is not a number gives null. Each method then falls back: a zero
            // offset, no node, or a spacing of one.
            return int.TryParse(model, out int id) ? CastleConfigCategory.Instance.Get(id) : null;
        }

        public Fix3 GetCastleNodeOffset(string model, int node)
        {
            CastleConfig config = GetConfig(model);
            // Only x is taken from config. An index past the array, or no config, gives a zero
            // offset.
            return config != null && node < config.NodeOffsets.Length ? new Fix3(config.NodeOffsets[node], Fix64.zero, Fix64.zero) : Fix3.zero;
        }

        /// <summary>
        /// 节点上替换的单位（没有时为空）
        /// </summary>
        public string GetCastleNode(string model, int node)
        {
            CastleConfig config = GetConfig(model);
            return config != null && node < config.Nodes.Length ? config.Nodes[node] : null;
        }

        /// <summary>
        /// 子单位按序号排在城堡前方，右侧阵营向左
        /// </summary>
        public Vector3 GetChildPos(string model, bool isRight, int index, int max)
        {
            float space = (GetConfig(model)?.ChildSpace ?? Fix64.one).flt_value;
            // x steps out by one spacing per index and starts one step away from the castle.
            // Example: with spacing 2, index 1 on the right side gives x = -4.
            float x = (index + 1) * space * (isRight ? -1 : 1);
            // y is the index modulo max. For example, index 5 with max 3 gives 2. A max of 0 or
            // less gives 0.
            float y = max > 0 ? index % max : 0;
            return new Vector3(x, y, 0);
        }
    }
}
