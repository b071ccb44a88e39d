using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 共鸣：放进共鸣槽位的英雄共享最强几名英雄的等级、装备与圣物等级
    /// </summary>
    public class ResonanceInfo : DEntity
    {
        /// <summary>
        /// 槽位上的单位实例 id（0 为空）；列表长度即开放的槽位数
        /// </summary>
        public List<long> Units => this.GetObject<List<long>>("Units");

        /// <summary>
        /// 槽位冷却结束时间：键为 "类型_槽位"
        /// </summary>
        public DData Cools => this.GetObject<DData>("Cools");

        public int UnitLevel { get => this.m_Data.QueryInt("UnitLevel"); set => this.Set("UnitLevel", value); }

        public int HolyLevel { get => this.m_Data.QueryInt("HolyLevel"); set => this.Set("HolyLevel", value); }

        /// <summary>
        /// 等级上限已解除
        /// </summary>
        public bool Max { get => this.m_Data.QueryBoolean("Max"); set => this.Set("Max", value); }

        /// <summary>
        /// 共享等级的上限（0 为不限）
        /// </summary>
        public int LevelLimit { get => this.m_Data.QueryInt("LevelLimit"); set => this.Set("LevelLimit", value); }

        /// <summary>
        /// 各部位共享的装备：键为 EquipType 的名字
        /// </summary>
        public DData Equips => this.GetObject<DData>("Equips");

        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
