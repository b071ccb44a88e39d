/*
 * Holds a unit's active buffs and mirrors each one into the unit's data. Shield-type buffs go into
 * the shield record keyed by buff id, other buffs with an Attr go into an attribute group derived
 * from the buff id, and every buff sets its effect-type flag. Add also schedules expiry on the
 * battle frame timer. BuffData.Dispose calls back into OnRemove, which undoes these writes, so
 * buffs should be removed through Dispose. The query properties scan the whole list on each call.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位的 Buff：属性类 Buff 写入单位的属性组，护盾类 Buff 记入护盾数据，到时移除
    /// </summary>
    public class BuffComponent : Component
    {
        private readonly List<BuffData> m_Buffs = new List<BuffData>();

        /// <summary>
        /// Only valid while the component is attached to a SubUnit; otherwise this is null.
        /// </summary>
        public SubUnit Unit => this.Parent as SubUnit;

        public IReadOnlyList<BuffData> Buffs => this.m_Buffs;

        /// <summary>
        /// 出生时加上单位的常驻 Buff
        /// </summary>
        public void Init()
        {
            foreach (int buffId in this.Unit.BattleData.Buffs.BuffIds)
            {
                // Ids with no config are skipped silently.
                BuffConfig config = BuffConfigCategory.Instance.Get(buffId);
                if (config != null)
                {
                    BuffData buff = BuffData.Create(config, this.Unit);
                    // Ids come from the battle's generator, and GroupKey and the expiry lookup
                    // depend on them.
                    buff.Id = this.Unit.BattleField.IDGenerater.Get();
                    this.Add(buff);
                }
            }
        }

        public static bool IsShield(BuffType type)
        {
            // Shield, plus the contiguous range SkyShield to Floor3Shield (6 to 12).
            return type == BuffType.Shield || type >= BuffType.SkyShield && type <= BuffType.Floor3Shield;
        }

        /// <summary>
        /// Takes the last six digits of the id; for example, id 7001234567 gives 234567, combined
        /// with 200.
        /// </summary>
        private static long GroupKey(BuffData buff) => AttrType.BuildKey(200, (int)(buff.Id % 1000000));

        public void Add(BuffData buff)
        {
            SubUnit unit = this.Unit;
            buff.Owner = unit;
            buff.IsActive = true;
            this.m_Buffs.Add(buff);
            if (IsShield(buff.Config.BuffType))
            {
                // The shield amount is the buff Value truncated to an integer.
                unit.UnitData.Shield.UpdateShields(buff.Id, buff.Value.int_value);
            }
            else if (!string.IsNullOrEmpty(buff.Config.Attr))
            {
                unit.UnitData.Groups.Refresh(GroupKey(buff), buff.Config.Attr, buff.Value);
            }
            unit.UnitData.SetEffectType(buff.Config.EffectType, true);
            // A buff without a positive LastTime stays until a trigger, a source or a caller
            // disposes it.
            if (buff.LastTime > Fix64.zero)
            {
                long id = buff.Id;
                BaseBattleField battleField = unit.BattleField;
                // The callback looks the buff up by id, so a buff that is already gone is not
                // disposed a second time.
                battleField.FrameTimer.Delay(battleField.FrameTimer.FixedMSTime + buff.LastTime.MilliSec(), () => this.GetBuff(id)?.Dispose());
            }
        }

        /// <summary>
        /// 叠一层：属性 Buff 再加一份数值，护盾再加一份护盾值
        /// </summary>
        public void AddStack(BuffData buff)
        {
            // Each stack adds a reference and writes another copy of Value. No new timer is set,
            // so the expiry from Add removes the whole buff at once.
            buff.RefCounter.Retain();
            if (IsShield(buff.Config.BuffType))
            {
                this.Unit.UnitData.Shield.UpdateShields(buff.Id, buff.Value.int_value);
            }
            else if (!string.IsNullOrEmpty(buff.Config.Attr))
            {
                this.Unit.UnitData.Groups.Refresh(GroupKey(buff), buff.Config.Attr, buff.Value);
            }
        }

        internal void OnRemove(BuffData buff)
        {
            // Returns early if the buff is not in the list, so a second call does nothing.
            if (!this.m_Buffs.Remove(buff))
            {
                return;
            }
            SubUnit unit = this.Unit;
            // When the unit or its data is already gone, the writes are not undone.
            if (unit?.UnitData == null)
            {
                return;
            }
            if (IsShield(buff.Config.BuffType))
            {
                // A shield record is removed only while it still holds a positive amount.
                if (unit.UnitData.Shield.GetShield(buff.Id) > 0)
                {
                    unit.UnitData.Shield.RemoveShield(buff.Id);
                }
            }
            else if (!string.IsNullOrEmpty(buff.Config.Attr))
            {
                // Clears this buff's whole group, including any values AddStack wrote.
                unit.UnitData.Groups.Clear(GroupKey(buff));
            }
            unit.UnitData.SetEffectType(buff.Config.EffectType, false);
        }

        public BuffData GetBuff(long id)
        {
            return this.m_Buffs.Find(b => b.Id == id);
        }

        public bool ExistBuff(BuffType type)
        {
            return this.m_Buffs.Exists(b => b.Config.BuffType == type);
        }

        public bool ExistBuff(List<BuffType> types)
        {
            return types != null && this.m_Buffs.Exists(b => types.Contains(b.Config.BuffType));
        }

        private int Count(params EffectType[] types)
        {
            // Counts buffs whose effect type is any of the given types.
            return this.m_Buffs.FindAll(b => System.Array.IndexOf(types, b.Config.EffectType) >= 0).Count;
        }

        /// <summary>
        /// True for any buff on Speed whose config value is negative.
        /// </summary>
        public bool SlowDown => this.m_Buffs.Exists(b => b.Config.Attr == "Speed" && b.Config.Value < Fix64.zero);

        public int InAbnormalNum => this.Count(EffectType.Bad, EffectType.Control, EffectType.LastDamage);

        public bool InAbnormal => this.InAbnormalNum > 0;

        public bool InControl => this.Count(EffectType.Control) > 0;

        public bool UnableRelive => this.m_Buffs.Exists(b => b.Config.UnableRelive);

        /// <summary>
        /// 移除在这个时机结束的 Buff（来源为 sourceId，0 为全部；技能为 skillId，0 为全部）
        /// </summary>
        public void ReleaseBuff(MethodTriggerType type, long sourceId = 0, int skillId = 0)
        {
            // Iterates over a snapshot, because Dispose removes entries from m_Buffs through
            // OnRemove.
            foreach (BuffData buff in this.m_Buffs.ToArray())
            {
                // Zero acts as a wildcard for sourceId and skillId; for example, (type, 0, 5)
                // removes every buff of skill 5 with that trigger, from any source.
                if (buff.Config.RemoveTrigger == type && (sourceId == 0 || buff.SourceId == sourceId) && (skillId == 0 || buff.SkillId == skillId))
                {
                    buff.Dispose();
                }
            }
        }

        public void RemoveSkillBuffs(long sourceId, int skillId)
        {
            // Both ids must match exactly; there is no wildcard here.
            foreach (BuffData buff in this.m_Buffs.ToArray())
            {
                if (buff.SourceId == sourceId && buff.SkillId == skillId)
                {
                    buff.Dispose();
                }
            }
        }
    }
}
