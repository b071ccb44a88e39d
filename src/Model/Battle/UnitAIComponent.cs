/*
 * Drives one unit each frame. Update first lets the skill component act, and only when no skill
 * fired and none is running does it look for the nearest selectable enemy. It then steps the unit
 * horizontally toward that enemy until it is within attack range.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位行为：能施放技能就施放，否则向最近的敌人移动到攻击距离内
    /// </summary>
    public class UnitAIComponent : Component
    {
        /// <summary>
        /// The owning unit sits two levels up; if the component is not attached that way this is
        /// null and Update does nothing.
        /// </summary>
        public SubUnit Unit => this.Parent?.Parent as SubUnit;

        public void Update()
        {
            SubUnit unit = this.Unit;
            if (unit == null || unit.IsDie || unit.InCustomAI || unit.BuffComponent.InControl)
            {
                return;
            }
            // SkillComponent.Update is called on every eligible frame before any movement; a true
            // result or an ongoing skill means the unit does not move this frame.
            if (unit.SkillComponent.Update() || unit.SkillComponent.InSkill)
            {
                return;
            }
            Fix64 speed = unit.UnitData.Speed;
            // A unit with zero or negative speed never moves, so the target search is skipped.
            if (speed <= Fix64.zero)
            {
                return;
            }
            SubUnit nearest = null;
            Fix64 nearestDist = Fix64.zero;
            foreach (SubUnit other in unit.BattleField.BattleUnit.Alives)
            {
                // Only alive units of the enemy camp that report CanSelect are candidates.
                if (other.UnitData.BattleCamp != unit.UnitData.EnemyCamp || !other.CanSelect)
                {
                    continue;
                }
                Fix64 dist = SkillSelector.Distance(unit, other);
                // On equal distances the first unit found is kept, because only a strictly smaller
                // distance replaces it.
                if (nearest == null || dist < nearestDist)
                {
                    nearest = other;
                    nearestDist = dist;
                }
            }
            Fix64 range = unit.UnitData.AtkArea;
            // With no target, or when already within AtkArea, the unit stands still.
            if (nearest == null || nearestDist <= range)
            {
                return;
            }
            // One frame's travel is speed × FrameMS / 1000, capped so the unit stops exactly at
            // attack range; e.g. speed 3, FrameMS 100, distance 5, range 4.5 gives min(0.3, 0.5) =
            // 0.3.
            Fix64 step = Fix64.Min(speed * BattleFrameTimerComponent.FrameMS / 1000, nearestDist - range);
            // Movement is along x only; when both x values are equal the unit steps in the
            // negative direction.
            unit.Position.x += nearest.Position.x > unit.Position.x ? step : -step;
        }
    }
}
