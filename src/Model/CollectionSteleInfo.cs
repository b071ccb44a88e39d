/*
 * Persisted stele placements; Clear empties the raw data and marks the entity dirty.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品石碑：放上石碑的收藏品（随角色数据一起导出）
    /// </summary>
    public class CollectionSteleInfo : DEntity
    {
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
