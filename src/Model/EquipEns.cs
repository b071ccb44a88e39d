/*
 * Equipment record whose fields all live in its backing data under string keys, read with QueryInt
 * and written through Set. It extends the bag item record, takes its instance id from the entry
 * key, and reads its stack size from the "num" key instead of "Amount".
 */
namespace ETModel
{
    /// <summary>
    /// 装备存档：背包里的装备（低品质按配置 id 叠放），也是英雄装备的基类
    /// </summary>
    public class EquipEns : ItemEns
    {
        /// <summary>
        /// The instance id is not stored in the data; it is derived from the entry key through
        /// UID(), so moving the entry to another key changes its id.
        /// </summary>
        public override long IID => this.Index.UID();

        /// <summary>
        /// 叠放的数量存在 "num"（穿上身时 GetBagData 去掉它，回包时 HeroEquipEns.GetBagData 记为 1）
        /// </summary>
        public override int Amount { get => this.m_Data.QueryInt(DKey.num); set => this.Set(DKey.num, value); }

        public int Level { get => this.m_Data.QueryInt("Level"); set => this.Set("Level", value); }

        public int Exp { get => this.m_Data.QueryInt("Exp"); set => this.Set("Exp", value); }

        public int Star { get => this.m_Data.QueryInt("Star"); set => this.Set("Star", value); }

        public int Awake { get => this.m_Data.QueryInt("Awake"); set => this.Set("Awake", value); }

        public int AwakeExp { get => this.m_Data.QueryInt("AwakeExp"); set => this.Set("AwakeExp", value); }

        /// <summary>
        /// 精炼等级
        /// </summary>
        public int SLevel { get => this.m_Data.QueryInt("SLevel"); set => this.Set("SLevel", value); }

        /// <summary>
        /// 是否穿在英雄身上（"er" 为穿戴者）
        /// </summary>
        public bool IsEquip => this.GetLong("er") > 0;

        /// <summary>
        /// Hides nothing from the base and only fixes the generic type, so callers get an EquipEns
        /// wrapping the given data under key in parent.
        /// </summary>
        public static EquipEns Create(DEntity parent, string key, DData data) => Create<EquipEns>(parent, key, data);
    }
}
