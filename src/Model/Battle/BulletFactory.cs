/*
 * Delivers skill damage from one unit to another. SkillShoot delays the hit on the battle frame
 * timer by distance divided by fly speed, and hits at once when that gives no positive time. Hit
 * computes the damage from attack, defence, bonuses and crit, then applies it.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class BulletFactory
    {
        /// <summary>
        /// 技能射击：按距离与飞行速度在飞行时间后命中，伤害经护盾再扣生命
        /// </summary>
        public static void SkillShoot(SubUnit from, SubUnit to, SkillData skillData, Fix64 damage, long releaseID)
        {
            if (from == null || to == null)
            {
                return;
            }
            BaseBattleField battleField = from.BattleField;
            Fix64 speed = skillData.Config.FlySpeed;
            // A fly speed of zero or less means an instant hit.
            Fix64 flyTime = speed > Fix64.zero ? SkillSelector.Distance(from, to) / speed : Fix64.zero;
            if (flyTime > Fix64.zero)
            {
                // The units and skill data are captured, and Hit checks death, battle state and
                // disposal again when the timer fires.
                battleField.FrameTimer.Delay(battleField.FrameTimer.FixedMSTime + flyTime.MilliSec(), () => Hit(from, to, skillData, damage, releaseID));
            }
            else
            {
                Hit(from, to, skillData, damage, releaseID);
            }
        }

        /// <summary>
        /// 伤害 = 攻击 × 技能伤害% × damage × 100/(100+有效防御) × (1+增伤-减伤)，暴击乘暴击伤害
        /// </summary>
        private static void Hit(SubUnit from, SubUnit to, SkillData skillData, Fix64 damage, long releaseID)
        {
            if (to.IsDie || !to.BattleField.InBattle || from.UnitData == null || skillData.IsDisposed)
            {
                return;
            }
            UnitData attacker = from.UnitData;
            UnitData defender = to.UnitData;
            // For example, Attack 1000, DamagePercent 150 and damage 1 give 1500. Defend 50 makes
            // it 1500×100/150 = 1000, a 0.2 bonus and 0.1 reduction make 1100, and crit damage 1.5
            // makes 1650.
            Fix64 value = attacker.Attack * skillData.DamagePercent / 100 * damage;
            // Defence is scaled down by the attacker's through ratio. A ratio above 1 makes it
            // negative, and the next line floors it at zero.
            Fix64 defend = defender.GetDefend(attacker.AtkType) * (Fix64.one - attacker.GetDefendThrough(attacker.AtkType));
            value = value * 100 / (100 + Fix64.Max(Fix64.zero, defend));
            // A reduction that outweighs 1 plus the bonus gives zero here, but the hit still deals
            // 1.
            value *= Fix64.Max(Fix64.zero, Fix64.one + attacker.DamagePercent - defender.DamageReduce);
            // Crit is a fraction out of 1; for example, 0.25 crits when the unit's roll is below
            // 2500 of 10000.
            if (attacker.Crit > Fix64.zero && from.Random.Next(10000) < (attacker.Crit * 10000).int_value)
            {
                value *= attacker.CritDamage;
            }
            attacker.BattleData.AtkNums++;
            // At least 1 damage is always dealt.
            to.Damage(from, Math.Max(1, value.int_value), releaseID);
        }
    }
}
