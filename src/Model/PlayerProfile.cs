namespace ETModel
{
    /// <summary>
    /// 角色档案
    /// </summary>
    public class PlayerProfile : DEntity
    {
        public long Gold { get => this.m_Data.QueryLong("gold"); set => this.Set("gold", value); }

        public long Diamond { get => this.m_Data.QueryLong("diamond"); set => this.Set("diamond", value); }

        public long UnitExp { get => this.m_Data.QueryLong("uexp"); set => this.Set("uexp", value); }

        /// <summary>
        /// 万能魂石连续未出暗影英雄的次数
        /// </summary>
        public int SoulCount { get => this.m_Data.QueryInt("soul"); set => this.Set("soul", value); }

        /// <summary>
        /// 图纸召唤的心愿图纸
        /// </summary>
        public int WishShape { get => this.m_Data.QueryInt("wshape"); set => this.Set("wshape", value); }
    }
}
