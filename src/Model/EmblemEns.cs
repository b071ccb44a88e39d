/*
 * Reads and writes one emblem's saved fields in its DData. ConfigId, Attr and CD have getters
 * only, so this class never writes them.
 */
using System.Collections.Generic;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 纹章存档；键为实例 id 的 UID
    /// </summary>
    public class EmblemEns : DEntity
    {
        public long IID => this.Index.UID();

        public int ClassId { get => this.m_Data.QueryInt("ClassId"); set => this.Set("ClassId", value); }

        /// <summary>
        /// 品质加成：奖励道具 id 为 ClassId + ExtQuality
        /// </summary>
        public int ExtQuality { get => this.m_Data.QueryInt("ExtQuality"); set => this.Set("ExtQuality", value); }

        /// <summary>
        /// 穿戴者（单位实例 id）；槽位 3、4 的纹章可多人共用，见 Equipers
        /// </summary>
        public long Equiper { get => this.m_Data.QueryLong("er"); set => this.Set("er", value); }

        /// <summary>
        /// GetObject returns the stored list itself, creating an empty one if absent. Adding or
        /// removing wearers edits the data in place without setting IsDirty.
        /// </summary>
        public List<long> Equipers { get => this.GetObject<List<long>>("ers"); set => this.Set("ers", value); }

        /// <summary>
        /// Checks only Equiper, so an emblem listed only in Equipers counts as not equipped.
        /// </summary>
        public bool IsEquip => this.Equiper > 0;

        /// <summary>
        /// 属性配置与加成（百分比）、技能冷却缩减
        /// </summary>
        public int ConfigId => this.m_Data.QueryInt("ConfigId");

        public int Attr => this.m_Data.QueryInt("Attr");

        public int CD => this.m_Data.QueryInt("CD");

        public EmblemConfig GetConfig() => EmblemConfigCategory.Instance.Get(this.ConfigId);
    }
}
