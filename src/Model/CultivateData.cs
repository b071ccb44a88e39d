namespace ETModel
{
    /// <summary>
    /// 养成给全体单位的属性，按来源分组：组名 → (属性 → 数值)；未校验过时 Groups 为空
    /// </summary>
    public class CultivateData : DEntity
    {
        public DData Groups { get => this.m_Data.QueryData("Groups"); set => this.Set("Groups", value); }
    }
}
