/*
 * Holds the grid for A* path search: each added cell stores its type and cost by coordinate, and
 * an optional function adds a further walkable check. InitMap resets the cells and the function
 * for a new map type, and disposal clears both.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 格子地图上的 A* 寻路的地图：格子的类型与花费，及额外的可走判断
    /// </summary>
    public class AStarPathComponent : Component
    {
        private class MapNode
        {
            public AStarNodeType Type;
            public int Cost;
        }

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
            // Adding the same coordinate again replaces the cell; the data argument is not stored.
            this.m_Nodes[coord] = new MapNode { Type = type, Cost = cost };
        }

        /// <summary>
        /// 额外的可走判断；null 为加入的 Walk 格都可走
        /// </summary>
        public void SetEnableFunc(Func<(int X, int Y), bool> func)
        {
            this.m_EnableFunc = func;
        }

        protected override void OnDisposed()
        {
            this.m_Nodes.Clear();
            this.m_EnableFunc = null;
        }
    }
}
