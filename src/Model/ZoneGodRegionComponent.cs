/*
 * Holds an in-memory map from string keys to region numbers, which starts empty when the component
 * is created.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 大区的神域：本期各角色占领的区域
    /// </summary>
    public class ZoneGodRegionComponent : SingleComponent<ZoneGodRegionComponent>
    {
        public readonly Dictionary<string, int> Regions = new Dictionary<string, int>();
    }
}
