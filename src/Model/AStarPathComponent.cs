using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 格子地图上的 A* 寻路：四方向相邻，每步花费 1 加目标格的花费
    /// </summary>
    public class AStarPathComponent : Component
    {
        private class MapNode
        {
            public AStarNodeType Type;
            public int Cost;
        }

        private static readonly (int X, int Y)[] s_Directions = { (1, 0), (-1, 0), (0, 1), (0, -1) };

        private readonly Dictionary<(int X, int Y), MapNode> m_Nodes = new Dictionary<(int X, int Y), MapNode>();

        private Func<(int X, int Y), bool> m_EnableFunc;

        public AStarType MapType { get; private set; }

        public void InitMap(AStarType type)
        {
            this.MapType = type;
            this.m_Nodes.Clear();
            this.m_EnableFunc = null;
        }

        public void AddMapNode((int X, int Y) coord, AStarNodeType type, object data, int cost)
        {
            this.m_Nodes[coord] = new MapNode { Type = type, Cost = cost };
        }

        /// <summary>
        /// 额外的可走判断；null 为加入的 Walk 格都可走
        /// </summary>
        public void SetEnableFunc(Func<(int X, int Y), bool> func)
        {
            this.m_EnableFunc = func;
        }

        private bool IsWalkable((int X, int Y) coord)
        {
            return this.m_Nodes.TryGetValue(coord, out MapNode node) && node.Type == AStarNodeType.Walk && (this.m_EnableFunc == null || this.m_EnableFunc(coord));
        }

        /// <summary>
        /// 从 start 到 end 的格子序列（含两端）；走不到为 null
        /// </summary>
        public List<(int X, int Y)> FindPath((int X, int Y) start, (int X, int Y) end)
        {
            if (!this.IsWalkable(start) || !this.IsWalkable(end))
            {
                return null;
            }
            var from = new Dictionary<(int X, int Y), (int X, int Y)>();
            var costs = new Dictionary<(int X, int Y), int> { [start] = 0 };
            var open = new PriorityQueue<(int X, int Y), int>();
            open.Enqueue(start, 0);
            while (open.TryDequeue(out (int X, int Y) current, out _))
            {
                if (current == end)
                {
                    var path = new List<(int X, int Y)> { end };
                    while (path[0] != start)
                    {
                        path.Insert(0, from[path[0]]);
                    }
                    return path;
                }
                foreach ((int dx, int dy) in s_Directions)
                {
                    (int X, int Y) next = (current.X + dx, current.Y + dy);
                    if (!this.IsWalkable(next))
                    {
                        continue;
                    }
                    int cost = costs[current] + 1 + this.m_Nodes[next].Cost;
                    if (costs.TryGetValue(next, out int old) && old <= cost)
                    {
                        continue;
                    }
                    costs[next] = cost;
                    from[next] = current;
                    open.Enqueue(next, cost + Math.Abs(end.X - next.X) + Math.Abs(end.Y - next.Y));
                }
            }
            return null;
        }

        protected override void OnDisposed()
        {
            this.m_Nodes.Clear();
            this.m_EnableFunc = null;
        }
    }
}
