/*
 * Plain per-model castle layout row; ChildSpace is one and both arrays are empty when the table
 * omits them.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 城堡模型（Id 为模型号）：各节点（锥、中、头）的横向偏移、节点上替换的军队单位、子单位的站位间距
    /// </summary>
    public class CastleConfig : IConfig
    {
        public int Id { get; set; }
        public Fix64[] NodeOffsets = new Fix64[0];
        public string[] Nodes = new string[0];
        public Fix64 ChildSpace = Fix64.one;
    }

    public class CastleConfigCategory : ConfigCategory<CastleConfigCategory, CastleConfig>
    {
    }
}
