/*
 * Pooled buff record. Create takes an instance from the pool, copies value, duration and max count
 * from the config, and starts a ref counter with one retain. Dispose detaches the buff from its
 * owner's BuffComponent, releases the counter, and then runs the base Dispose.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位身上的一个 Buff（或用于添加的模板）：来源、技能、数值、持续时间、层数
    /// </summary>
    public class BuffData : Pool<BuffData>
    {
        public BuffConfig Config;
        public long Id;
        public long SourceId;
        public int SkillId;
        public Fix64 Value;
        public Fix64 DamagePercent;
        public Fix64 LastTime;
        public bool IsActive;
        public RefCounter RefCounter;
        public SubUnit Owner;
        public long FromSkillRelease;
        public Fix64 Prob;
        public Fix64 Area;
        public int MaxCount;
        public DData Other;

        /// <summary>
        /// Other 中的低血量界限值
        /// </summary>
        public const string LowHpLine = "LowHpLine";

        public string Effect => this.Config.Effect;

        public bool SpecialShieldBuff => this.Config.SpecialShieldBuff;

        public static BuffData Create(BuffConfig config, SubUnit source = null)
        {
            BuffData buff = Take(true);
            buff.Config = config;
            // A source id of 0 means there is no source unit.
            buff.SourceId = source?.Id ?? 0;
            buff.Value = config.Value;
            buff.LastTime = config.LastTime;
            buff.MaxCount = config.MaxCount;
            // These fields are set explicitly because instances come back from the pool.
            buff.FromSkillRelease = 0;
            buff.Other = null;
            buff.RefCounter = Pool<RefCounter>.Take(true);
            buff.RefCounter.Retain();
            return buff;
        }

        /// <summary>
        /// 移除：从所在单位上摘下（护盾从护盾数据中移除）
        /// </summary>
        public override void Dispose()
        {
            // Repeated calls return early.
            if (this.IsDisposed)
            {
                return;
            }
            SubUnit owner = this.Owner;
            this.Owner = null;
            this.IsActive = false;
            // The owner's component undoes the shield, attribute and effect writes for this buff.
            owner?.BuffComponent?.OnRemove(this);
            this.RefCounter?.Dispose();
            this.RefCounter = null;
            base.Dispose();
        }
    }
}
