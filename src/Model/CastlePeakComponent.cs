/*
 * Single instance holding a map from role key to god rank for the current period.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 堡垒巅峰：本期各角色的神位（角色上的 CastlePeakInfo.God 与之对应）
    /// </summary>
    public class CastlePeakComponent : SingleComponent<CastlePeakComponent>
    {
        public readonly Dictionary<string, int> Gods = new Dictionary<string, int>();
    }
}
