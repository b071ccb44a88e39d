/*
 * Records which legion a role belongs to, by the legion's guid.
 */
namespace ETModel
{
    /// <summary>
    /// 军团
    /// </summary>
    public class LegionInfo : DEntity
    {
        /// <summary>
        /// True once Guid is neither null nor empty, so an empty guid means the role has not
        /// joined.
        /// </summary>
        public bool IsJoin => !string.IsNullOrEmpty(this.Guid);

        /// <summary>
        /// 所在军团，空为未加入
        /// </summary>
        public string Guid { get => this.m_Data.QueryString("Guid"); set => this.Set("Guid", value); }
    }
}
