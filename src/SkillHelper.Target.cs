/*
 * Provides target-selection steps for behavior trees. Each step works in place on a LongArray of
 * unit ids and resolves ids through the caster's battle field. The filter steps (floor, column,
 * guard, require) drop ids that no longer resolve or that fail a predicate. CheckTargetsBuff and
 * SortAI reorder the array. CheckTarget makes the final cut by scope and count into a new array
 * and disposes the input. Sorts end on the id, so equal keys still give a fixed order.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 行为树取目标：按目标层、层/列、英灵规则、需求、选择方式与范围筛选和排序；行为树的技能触发判断
    /// </summary>
    public partial class SkillHelper
    {
        public static bool ExistRequireValue(SkillRequire require)
        {
            return require != SkillRequire.None;
        }

        public bool Trigger_Base(ETRuntimeTree tree)
        {
            // This is a null-safe chain: no skill component, no skill data for this config id, or
            // no deployer all give false.
            return tree.SubUnit.SkillComponent?.GetSkillData(tree.SkillConfig.Id)?.Deployer?.IsBaseTrigger(true) ?? false;
        }

        public bool Trigger_Need(ETRuntimeTree tree)
        {
            // This uses the same chain as Trigger_Base but asks IsBaseCheck instead.
            return tree.SubUnit.SkillComponent?.GetSkillData(tree.SkillConfig.Id)?.Deployer?.IsBaseCheck(true) ?? false;
        }

        public bool IsSatisfySite(SubUnit self, SkillSite site, SubUnit target)
        {
            switch (site)
            {
                case SkillSite.Land:
                    return target.UnitData.IsLand;
                case SkillSite.Air:
                    return !target.UnitData.IsLand;
                case SkillSite.Castle:
                    return target.IsCastleTarget;
                case SkillSite.Self:
                    return target == self;
                case SkillSite.SkillBindUnit:
                    // This compares against the bind id stored under "SkillBindId" followed by the
                    // current TempSkillBindId value; for example, TempSkillBindId 2 reads the key
                    // SkillBindId2.
                    return target.Id == self.BattleData.QueryLong("SkillBindId" + self.BattleData.QueryInt("TempSkillBindId"));
            }
            // Any other site value places no restriction.
            return true;
        }

        public bool IsSatisfyRequire(SubUnit target, SubUnit self, SkillRequire require, Fix64 value)
        {
            switch (require)
            {
                case SkillRequire.SkillID:
                    // The value is used as an integer skill id, and the target passes when it
                    // holds that skill.
                    return target.SkillComponent?.GetSkillData(value.int_value) != null;
                case SkillRequire.CustomID:
                    return target.UnitId == value.int_value;
                case SkillRequire.TeamUnitCountBelow_Abs:
                    // Only living members of the target's team are counted, and a target with no
                    // team data fails; for example, value 3 passes with 2 members alive.
                    return target.TeamData != null && target.TeamData.Units.FindAll(u => !u.IsDie).Count < value.int_value;
                case SkillRequire.HpBelow:
                    // HpPercent is multiplied by 100 before the comparison, so HpPercent 0.25
                    // becomes 25 and passes a value of 30.
                    return target.HpPercent * Fix64.hundred < value;
            }
            return true;
        }

        /// <summary>
        /// 英灵在指定的层和列中（列表为空时不限）
        /// </summary>
        public bool IsCastleSort(SubUnit target, SubUnit self, List<int> floors, List<int> columns)
        {
            // The floor comes from BattleUnitData.RealFloor and the column from UnitData.Column,
            // and both conditions must hold.
            return (floors == null || floors.Count == 0 || floors.Contains(target.BattleUnitData.RealFloor))
                && (columns == null || columns.Count == 0 || columns.Contains(target.UnitData.Column));
        }

        /// <summary>
        /// 按技能配置判断目标不可作用
        /// </summary>
        public bool IsEnemyDisable(SkillData skillData, SubUnit target, long releaseID, bool selectDie)
        {
            UnitSkillConfig config = skillData.Config;
            SubUnit unit = skillData.Unit;
            // Because && binds tighter than ||, IsDie matters only when selectDie is false. The
            // camp must match what the caster resolves from config.IsEnemy.
            return target == null || target.IsDie && !selectDie
                || target.UnitData.BattleCamp != unit.GetBattleCamp(config.IsEnemy)
                || !this.IsSatisfySite(unit, config.SkillSite, target);
        }

        public void CheckTargetAssignFloor(LongArray targets, SubUnit unit, int floor)
        {
            // Units without BattleUnitData never match, because a null floor is never equal to
            // floor.
            this.Filter(targets, unit, u => u.BattleUnitData?.RealFloor == floor);
        }

        public void CheckTargetAssignColumn(LongArray targets, SubUnit unit, int column)
        {
            this.Filter(targets, unit, u => u.UnitData.Column == column);
        }

        /// <summary>
        /// 英灵规则：队伍有装甲时（不无视装甲）英灵不能被选中；层、列限定；动态堡垒目标只选指定层列的英灵
        /// </summary>
        public void CheckTargetsGuard(LongArray targets, SubUnit unit, SkillScope scope, SkillSite site, bool isEnemy, bool selectDie, bool ignoreArmor, bool castleSort,
            List<int> castleFloors, List<int> castleColumns, int assignFloor, List<int> assignFloors, int assignColumn, List<int> assignColumns)
        {
            // Guards are dropped while their team has ExistBattleBottom, unless ignoreArmor is
            // set. Assign lists that are null or empty do not limit. A missing BattleUnitData
            // counts as floor 0. The castle floor and column limits apply only to guards, and only
            // when castleSort is set.
            this.Filter(targets, unit, u => (selectDie || !u.IsDie)
                && !(u.IsGuard && !ignoreArmor && u.TeamData.ExistBattleBottom())
                && (assignFloors == null || assignFloors.Count == 0 || assignFloors.Contains(u.BattleUnitData?.RealFloor ?? 0))
                && (assignColumns == null || assignColumns.Count == 0 || assignColumns.Contains(u.UnitData.Column))
                && (!castleSort || !u.IsGuard || this.IsCastleSort(u, unit, castleFloors, castleColumns)));
        }

        /// <summary>
        /// 有该 Buff 的目标排在前面；返回是否有这样的目标
        /// </summary>
        public bool CheckTargetsBuff(LongArray targets, SubUnit unit, int buffId)
        {
            BaseBattleField battleField = unit.BattleField;
            // Ids that no longer resolve count as not having the buff.
            bool Has(long id) => battleField.GetUnit(id, true) is { } target && HasBuff(target.BuffComponent.Buffs, buffId);
            // Buff holders come first, and ties fall back to id order; for example, ids 5 and 2
            // without the buff and 9 with it sort as 9, 2, 5.
            targets.Sort((a, b) => Has(a) != Has(b) ? (Has(a) ? -1 : 1) : a.CompareTo(b));
            // Since holders sort first, checking the head is enough to tell whether any holder
            // exists.
            return targets.Length > 0 && Has(targets[0]);
        }

        private static bool HasBuff(IReadOnlyList<BuffData> buffs, int buffId)
        {
            foreach (BuffData buff in buffs)
            {
                // Buffs are matched by config id, and the scan stops at the first match.
                if (buff.Config.Id == buffId)
                {
                    return true;
                }
            }
            return false;
        }

        public void CheckTargetRequire(LongArray targets, SubUnit unit, SkillRequire require, Fix64 value, UnitAI ai)
        {
            // Ids whose unit no longer resolves are dropped along with the units that fail the
            // requirement.
            this.Filter(targets, unit, u => this.IsSatisfyRequire(u, unit, require, value));
        }

        /// <summary>
        /// 有需求时只取前 count 个满足需求的目标
        /// </summary>
        public void AfterCheckTargetRequire(LongArray targets, SubUnit unit, int count, SkillRequire require)
        {
            if (require != SkillRequire.None && count > 0)
            {
                // The first count entries are kept in their current order. With no requirement, or
                // with a count of 0 or less, the list is left alone.
                targets.Truncate(count);
            }
        }

        /// <summary>
        /// 按选择方式排序（随机为战斗随机数洗牌），再按二段排序，最后按 id
        /// </summary>
        public void SortAI(LongArray targets, UnitAI ai, SkillSort sort, SubUnit unit, Fix3 position)
        {
            BaseBattleField battleField = unit.BattleField;
            // Random keys are drawn once per id before sorting, so every comparison sees the same
            // key for an id. Under other AI modes every key is 0.
            Dictionary<long, int> order = new Dictionary<long, int>();
            for (int i = 0; i < targets.Length; i++)
            {
                order[targets[i]] = ai == UnitAI.Random ? unit.Random.Next(10000) : 0;
            }
            // Kinds 1 and 2 rank by horizontal distance to position, ascending and descending.
            // Kinds 3 and 4 rank by HpPercent, ascending and descending. Any other kind uses the
            // pre-drawn order key.
            Fix64 Key(long id, int kind)
            {
                SubUnit target = battleField.GetUnit(id, true);
                // Only the x distance counts; y and z are ignored.
                Fix64 dist = Fix64.Abs(target.Position.x - position.x);
                return kind switch { 1 => dist, 2 => -dist, 3 => target.HpPercent, 4 => -target.HpPercent, _ => order[id] };
            }
            // This is the secondary key: LowHp sorts ascending and HighHp descending. Kind 0 reads
            // the order key, which is the random draw under UnitAI.Random and 0 otherwise.
            int sortKind = sort == SkillSort.LowHp ? 3 : sort == SkillSort.HighHp ? 4 : 0;
            // UnitAI.Random and any AI not listed map to kind 0, the order key.
            int aiKind = ai == UnitAI.Near ? 1 : ai == UnitAI.Far ? 2 : ai == UnitAI.LowHp ? 3 : 0;
            targets.Sort((a, b) =>
            {
                int compare = Key(a, aiKind).CompareTo(Key(b, aiKind));
                compare = compare != 0 ? compare : Key(a, sortKind).CompareTo(Key(b, sortKind));
                // The id is the final tie-breaker, so two units at equal distance and hp sort with
                // the smaller id first.
                return compare != 0 ? compare : a.CompareTo(b);
            });
        }

        /// <summary>
        /// 按范围取最终目标：Circle 位置周围 area 内，Area 首个目标周围 area 内，其余按顺序；至多 count 个
        /// </summary>
        public LongArray CheckTarget(LongArray targets, SubUnit unit, Fix3 position, SkillScope scope, Fix64 area, SkillSite site, bool isEnemy, bool isSingle, int count, bool selectDie, bool checkCastle)
        {
            BaseBattleField battleField = unit.BattleField;
            if (scope == SkillScope.Area && targets.Length > 0)
            {
                // Area centres on the first target, so the order left by earlier sorting decides
                // the centre; with no targets, the given position stays.
                position = battleField.GetUnit(targets[0], true).Position;
            }
            LongArray result = LongArray.Create(targets.Length);
            // The loop stops once count ids are collected, so a count of 0 or less yields an empty
            // result.
            for (int i = 0; i < targets.Length && result.Length < count; i++)
            {
                SubUnit target = battleField.GetUnit(targets[i], selectDie);
                // The distance is measured on x only and is inclusive; for example, area 2 keeps a
                // target exactly 2 away.
                if (target != null && (scope != SkillScope.Circle && scope != SkillScope.Area || Fix64.Abs(target.Position.x - position.x) <= area))
                {
                    result.Add(target.Id);
                }
            }
            // The input array is disposed here, so callers must use only the returned array
            // afterwards.
            targets.Dispose();
            return result;
        }

        /// <summary>
        /// 只留满足 keep 的目标
        /// </summary>
        private void Filter(LongArray targets, SubUnit unit, System.Predicate<SubUnit> keep)
        {
            // Ids that fail to resolve are removed together with units that fail keep.
            targets.RemoveAll(id => unit.BattleField.GetUnit(id, true) is not { } target || !keep(target));
        }
    }
}
