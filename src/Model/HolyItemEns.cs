/*
 * Holy item level, keyed by the owning unit's config id.
 */
namespace ETModel
{
    /// <summary>
    /// 圣物：键为所属单位的配置 id
    /// </summary>
    public class HolyItemEns : DEntity
    {
        /// <summary>
        /// Parses the entry key on each read; int.Parse throws FormatException if the key is not
        /// numeric.
        /// </summary>
        public int ID => int.Parse(this.Index);

        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }
    }
}
