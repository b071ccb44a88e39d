/*
 * Persists one unit's save data. This covers its identity and save type, growth fields (level,
 * step, advance, resonance level, quality, awaken), lock, stack count, power, rollback record,
 * link partners, emblem slots and equipped gear. Each property maps to one key of the entity's
 * data, and a few keys are stored under shorter names than the properties, such as ResonateLv,
 * Rollback and eqs.
 */
namespace ETModel
{
    /// <summary>
    /// 单位（英雄、组件、特殊单位）存档；键为实例 id 的 UID
    /// </summary>
    public class UnitEns : DEntity
    {
        /// <summary>
        /// Read-only here: nothing in this class writes IID, so it has to be present in the stored
        /// data already.
        /// </summary>
        public long IID => this.m_Data.QueryLong("IID");

        public int UnitId { get => this.m_Data.QueryInt("UnitId"); set => this.Set("UnitId", value); }

        /// <summary>
        /// 存档类型：普通英雄为 UnitType.Hero，特殊单位为其 UnitEnsType，其余为配置的 UnitType
        /// </summary>
        public int Type { get => this.m_Data.QueryInt("Type"); set => this.Set("Type", value); }

        /// <summary>
        /// Level reads as 1 when the key is absent, so a unit with no stored level counts as level
        /// 1.
        /// </summary>
        public int Level { get => this.m_Data.QueryInt("Level", 1); set => this.Set("Level", value); }

        public int LevelStep { get => this.m_Data.QueryInt("LevelStep"); set => this.Set("LevelStep", value); }

        public int Advance { get => this.m_Data.QueryInt("Advance"); set => this.Set("Advance", value); }

        /// <summary>
        /// 在共鸣槽位时共享的等级
        /// </summary>
        public int ResonateLevel { get => this.m_Data.QueryInt("ResonateLv"); set => this.Set("ResonateLv", value); }

        public bool Lock { get => this.m_Data.QueryBoolean("Lock"); set => this.Set("Lock", value); }

        public int Quality { get => this.m_Data.QueryInt("Quality"); set => this.Set("Quality", value); }

        public int Awaken { get => this.m_Data.QueryInt("Awaken"); set => this.Set("Awaken", value); }

        /// <summary>
        /// 组件的数量（同品质的组件叠放）
        /// </summary>
        public int Num { get => this.m_Data.QueryInt("Num", 1); set => this.Set("Num", value); }

        public long Power { get => this.m_Data.QueryLong("Power"); set => this.Set("Power", value); }

        /// <summary>
        /// 品质回退时带回的种族记录
        /// </summary>
        public int RollbackRecord { get => this.m_Data.QueryInt("Rollback"); set => this.Set("Rollback", value); }

        /// <summary>
        /// 强制联动的对象（不能同队）与被联动的对象
        /// </summary>
        public long Link { get => this.m_Data.QueryLong("Link"); set => this.Set("Link", value); }

        public long Linked { get => this.m_Data.QueryLong("Linked"); set => this.Set("Linked", value); }

        /// <summary>
        /// Slots 1 to 4 use the keys es1 to es4, and GetEmblem takes a 0-based slot, so
        /// GetEmblem(0) reads the same value as EmblemSlot1.
        /// </summary>
        public long EmblemSlot1 { get => this.m_Data.QueryLong("es1"); set => this.Set("es1", value); }

        public long EmblemSlot2 { get => this.m_Data.QueryLong("es2"); set => this.Set("es2", value); }

        public long EmblemSlot3 { get => this.m_Data.QueryLong("es3"); set => this.Set("es3", value); }

        public long EmblemSlot4 { get => this.m_Data.QueryLong("es4"); set => this.Set("es4", value); }

        /// <summary>
        /// 纹章槽位 0..3 上的纹章实例 id
        /// </summary>
        public long GetEmblem(int slot) => this.m_Data.QueryLong($"es{slot + 1}");

        /// <summary>
        /// 各部位穿戴的英雄装备实例 id（键为 EquipType 的名字）
        /// </summary>
        public DData Equips => this.GetObject<DData>("eqs");
    }
}
