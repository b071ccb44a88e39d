/*
 * Stores the unit instance ids in a throne's slots; ClassId parses the entity key as an int, so it
 * throws on a key that is not numeric.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 神座：各槽位上的单位实例 id；键为神座道具 id
    /// </summary>
    public class ThroneEns : DEntity
    {
        public int ClassId => int.Parse(this.Index);

        public List<long> Units { get => this.m_Data.Query<List<long>>("Units"); set => this.Set("Units", value); }
    }
}
