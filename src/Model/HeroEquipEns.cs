using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 穿在英雄身上的装备；键为实例 id 的 UID
    /// </summary>
    public class HeroEquipEns : EquipEns
    {
        /// <summary>
        /// 穿戴者（单位实例 id）
        /// </summary>
        public long Equiper { get => this.m_Data.QueryLong("er"); set => this.Set("er", value); }

        /// <summary>
        /// 独立装备：卸下时带着全部养成数据回背包，不与同类叠放
        /// </summary>
        public bool IsUnaided { get => this.m_Data.QueryBoolean("Unaided"); set => this.Set("Unaided", value); }

        /// <summary>
        /// 套装组：数据里没有时按配置
        /// </summary>
        public int Group => this.m_Data.QueryInt("Group", EquipGroupSkillConfigCategory.Instance.GetGroup(this.ClassId));

        public static new HeroEquipEns Create(DEntity parent, string key, DData data) => Create<HeroEquipEns>(parent, key, data);
    }
}
