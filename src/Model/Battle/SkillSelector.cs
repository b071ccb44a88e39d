/*
 * Picks skill targets as unit ids by the selector type fixed at construction. Self and Summon read
 * the caster and its summons, DeadFriend scans the dead list, and every other type scans living
 * selectable units of one camp, with Target also limited by range and narrowed to the nearest. An
 * empty pick returns null, not an empty array.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 按选择器类型选目标：Target 施放距离内最近的 AtkCount 个敌人，Self 自身，AllEnemy/AllFriend 全部敌/友，
    /// DeadFriend 阵亡的友军（不含召唤物），Summon 本技能的召唤物
    /// </summary>
    public class SkillSelector : ASelector
    {
        private readonly SelectorType m_Type;

        public SkillSelector(SelectorType type)
        {
            this.m_Type = type;
        }

        public override LongArray SelectTargets(SkillData skillData, long releaseID)
        {
            SubUnit unit = skillData.Unit;
            BaseBattleField battleField = skillData.BattleField;
            List<SubUnit> units = new List<SubUnit>();
            switch (this.m_Type)
            {
                case SelectorType.Self:
                    units.Add(unit);
                    break;
                case SelectorType.Summon:
                    // SummonUnit may be null; ids no longer found on the battlefield are skipped.
                    for (int i = 0; i < (skillData.SummonUnit?.Length ?? 0); i++)
                    {
                        SubUnit summon = battleField.GetUnit(skillData.SummonUnit[i]);
                        if (summon != null)
                        {
                            units.Add(summon);
                        }
                    }
                    break;
                case SelectorType.DeadFriend:
                    foreach (SubUnit other in battleField.BattleUnit.Dies)
                    {
                        // Matches on RealCamp, while the living scan below compares BattleCamp and
                        // EnemyCamp.
                        if (other.UnitData.RealCamp == unit.UnitData.RealCamp && !other.InRelive && !other.IsSummon)
                        {
                            units.Add(other);
                        }
                    }
                    break;
                default:
                    // Every type not handled above except AllFriend, including Target and
                    // AllEnemy, selects from the enemy camp.
                    bool enemy = this.m_Type != SelectorType.AllFriend;
                    BattleCamp camp = enemy ? unit.UnitData.EnemyCamp : unit.UnitData.BattleCamp;
                    // A positive configured skill range wins; otherwise the unit's attack area.
                    // Only Target applies the range.
                    Fix64 range = skillData.Config.Range > Fix64.zero ? skillData.Config.Range : unit.UnitData.AtkArea;
                    foreach (SubUnit other in battleField.BattleUnit.Alives)
                    {
                        if (other.CanSelect && other.UnitData.BattleCamp == camp && (this.m_Type != SelectorType.Target || Distance(unit, other) <= range))
                        {
                            units.Add(other);
                        }
                    }
                    if (this.m_Type == SelectorType.Target)
                    {
                        // Nearest first; equal distances fall back to unit Id, so the result does
                        // not depend on list order.
                        units.Sort((a, b) => Distance(unit, a) != Distance(unit, b) ? Distance(unit, a).CompareTo(Distance(unit, b)) : a.Id.CompareTo(b.Id));
                        // At least one target is kept: AtkCount 0 keeps 1; with 5 candidates and
                        // AtkCount 3, the 2 farthest are removed.
                        int count = System.Math.Max(1, unit.UnitData.AtkCount);
                        if (units.Count > count)
                        {
                            units.RemoveRange(count, units.Count - count);
                        }
                    }
                    break;
            }
            if (units.Count == 0)
            {
                return null;
            }
            LongArray targets = LongArray.Create(units.Count);
            foreach (SubUnit target in units)
            {
                targets.Add(target.Id);
            }
            return targets;
        }

        /// <summary>
        /// 战线上的距离
        /// </summary>
        public static Fix64 Distance(SubUnit a, SubUnit b)
        {
            // Only x is compared, so units on different rows at the same x are at distance 0.
            return Fix64.Abs(a.Position.x - b.Position.x);
        }
    }
}
