/*
 * Persisted collection entry: its numeric id is parsed from the entity index, and it stores an
 * active flag, a star level and a per-requirement level map under Cond.
 */
namespace ETModel
{
    /// <summary>
    /// 收藏品：键为收藏品配置 id
    /// </summary>
    public class CollectionEns : DEntity
    {
        /// <summary>
        /// Parses Index on each call; an index that is not numeric throws a FormatException.
        /// </summary>
        public int ID => int.Parse(this.Index);

        public bool IsActive { get => this.m_Data.QueryBoolean("Active"); set => this.Set("Active", value); }

        public int Star { get => this.m_Data.QueryInt("Star"); set => this.Set("Star", value); }

        /// <summary>
        /// 条件属性已达到的倍数（按条件类型）
        /// </summary>
        public int GetConditionLevel(int require) => this.GetObject<DData>("Cond").QueryInt(require.ToString());

        public void SetConditionLevel(int require, int level)
        {
            this.GetObject<DData>("Cond").SetInt(require.ToString(), level);
            // The write goes into the nested DData rather than through Set, so the entity is
            // marked dirty explicitly.
            this.SetDirty();
        }
    }
}
