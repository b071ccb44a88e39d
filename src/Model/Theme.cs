namespace ETModel
{
    /// <summary>
    /// 角色参加的主题活动
    /// </summary>
    public class Theme : DEntity
    {
        /// <summary>
        /// 主题 id
        /// </summary>
        public int ID { get => this.m_Data.QueryInt("ID"); set => this.Set("ID", value); }

        /// <summary>
        /// 主题类型（ThemeType）
        /// </summary>
        public int Type { get => this.m_Data.QueryInt("Type"); set => this.Set("Type", value); }
    }
}
