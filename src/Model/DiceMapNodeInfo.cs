/*
 * Plain data holder for one map cell, with no logic beyond Coordinate, which pairs X and Y into a
 * tuple.
 */
namespace ETModel
{
    /// <summary>
    /// 骰子地图的一格：编号、事件配置（DiceMapEventConfig）与坐标
    /// </summary>
    public class DiceMapNodeInfo
    {
        public int Index { get; set; }

        public int Config { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public (int X, int Y) Coordinate() => (this.X, this.Y);
    }
}
