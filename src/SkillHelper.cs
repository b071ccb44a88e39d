/*
 * Holds battle-side skill helpers shared through one instance: building skill ids, choosing damage
 * bonuses, waiting out pre-cast time, computing projectile flight, applying or removing a skill's
 * buffs, and spawning summons. Most methods read SkillData directly or from a release's DData
 * under "SkillData". Timing goes through the battle field's frame timer in milliseconds. Summons
 * stay tied to their skill: death refreshes the skill's summon record, and a limited life is
 * enforced by a delayed ForceDead.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能辅助：技能 id、伤害加成、施放前等待、射击时间、技能 Buff、召唤
    /// </summary>
    public partial class SkillHelper : SingleComponent<SkillHelper>
    {
        /// <summary>
        /// 技能 id = 基础 id × 100 + 等级
        /// </summary>
        public static int GetSkillId(int baseId, int level)
        {
            // For example, base 1203 at level 5 gives 120305.
            return baseId * 100 + level;
        }

        /// <summary>
        /// 技能额外伤害（普攻为 NormalDamage，技能为 SkillDamage）
        /// </summary>
        public Fix64 GetDamagePercent(UnitSkillConfig config, UnitData unitData)
        {
            // The Normal release type picks NormalDamage; every other type uses SkillDamage.
            return config.SkillReleaseType == SkillReleaseType.Normal ? unitData.NormalDamage : unitData.SkillDamage;
        }

        /// <summary>
        /// 施放前摇：等待技能配置的 PreTime 秒
        /// </summary>
        public async ETTask PreSkill(BaseBattleField battleField, long releaseID)
        {
            // A missing release or missing skill data means there is no wait.
            SkillData skillData = battleField.SkillRelease.Get(releaseID)?.Query<SkillData>("SkillData");
            Fix64 preTime = skillData?.Other.QueryFix64("PreTime") ?? Fix64.zero;
            if (preTime > Fix64.zero)
            {
                // The PreTime seconds are converted to milliseconds for the frame timer.
                await battleField.FrameTimer.WaitAsync(preTime.MilliSec());
            }
        }

        /// <summary>
        /// 通知表现层播放施放效果
        /// </summary>
        public void PlayReleaseView(SkillData skillData)
        {
            skillData.BattleField.MsgManager.Publish("PlayReleaseView", skillData);
        }

        /// <summary>
        /// 按目标状态的额外伤害倍数
        /// </summary>
        public Fix64 GetExtDamage(SkillData skillData, SubUnit target, long releaseID)
        {
            if (target == null)
            {
                // No target means no bonus, so the multiplier is 1.
                return Fix64.one;
            }
            // For example, a target bonus of 0.2 gives 1.2.
            return Fix64.one + skillData.Unit.UnitData.GetDamageByTarget(target);
        }

        public Fix3 GetShootStart(DData releaseData)
        {
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            // The start point is the skill position offset by the caster's ArrowOffset.
            return skillData.Position + skillData.Unit.UnitData.ArrowOffset;
        }

        /// <summary>
        /// 从 start 射向 end，返回飞行时间（秒），记入释放数据
        /// </summary>
        public Fix64 Shoot(DData releaseData, Fix3 start, Fix3 end, int height)
        {
            SkillData skillData = releaseData.Query<SkillData>("SkillData");
            // Both endpoints are recorded on the release data before the time is computed.
            releaseData.Set("ShootStart", start);
            releaseData.Set("ShootEnd", end);
            Fix64 speed = skillData.Config.FlySpeed;
            // The time is horizontal distance divided by FlySpeed; for example, 6 units at speed 3
            // gives 2 seconds. A speed of zero or below returns 0.
            return speed > Fix64.zero ? Fix64.Abs(end.x - start.x) / speed : Fix64.zero;
        }

        public Fix64 Shoot(DData releaseData, SubUnit target, out Fix3 endPos)
        {
            // Without a target, the release data's stored Position becomes the end point.
            endPos = target?.Position ?? releaseData.Query<Fix3>("Position");
            return this.Shoot(releaseData, this.GetShootStart(releaseData), endPos, 0);
        }

        /// <summary>
        /// 加上（或移除）技能配置的 Buff
        /// </summary>
        public void AddBuff(SkillData skillData, SubUnit target, bool add, long releaseID, bool log = false, bool includeSelf = false)
        {
            if (target == null)
            {
                return;
            }
            if (!add)
            {
                // Removal ignores the buff list and clears this skill's buffs on the target,
                // matched by the caster's IID and the skill id.
                target.BuffComponent.RemoveSkillBuffs(skillData.UnitIID, skillData.SkillID);
                return;
            }
            foreach (int buffId in skillData.Config.Buffs)
            {
                BuffConfig config = BuffConfigCategory.Instance.Get(buffId);
                if (config == null)
                {
                    // Unknown buff ids are skipped so that the remaining buffs still apply.
                    continue;
                }
                // Each buff is built as a template with the caster as its source, tagged with the
                // skill id, and then handed to BuffHelper.
                BuffData template = BuffData.Create(config, skillData.Unit);
                template.SkillId = skillData.SkillID;
                SingleComponent<BuffHelper>.Instance.AddBuff(template, target, skillData.Unit);
                template.Dispose();
            }
        }

        /// <summary>
        /// 在施放者前方（指定行）召唤
        /// </summary>
        public SubUnit LoadSummon(SkillData skillData, int unitId, int row, long releaseID)
        {
            // The position starts one Forward step along x from the skill position.
            Fix3 position = skillData.Position + new Fix3(skillData.Forward, Fix64.zero, Fix64.zero);
            UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
            // A negative row or an unknown unit keeps the y of that position. Otherwise y comes
            // from the map for that row, and the flag passed is true unless the unit's site is
            // Air.
            if (row >= 0 && config != null)
            {
                position.y = SingleComponent<MapComponent>.Instance.GetLoadY(row, config.UnitSite != (int)MapSite.Air, skillData.BattleField);
            }
            return this.LoadSummonEx(skillData, unitId, position, releaseID);
        }

        /// <summary>
        /// 在 position 召唤一个属于施放者队伍的单位，等级品质同施放者；有生存时间的到时阵亡；阵亡时从技能的召唤记录中去掉
        /// </summary>
        public SubUnit LoadSummonEx(SkillData skillData, int unitId, Fix3 position, long releaseID)
        {
            SubUnit master = skillData.Unit;
            TeamData team = master.TeamData;
            BaseBattleField battleField = skillData.BattleField;
            // The unit data is created for the caster's team before Refresh fills in the id,
            // config, level and quality.
            UnitData unitData = UnitData.Create<BattleUnitData>(team, team);
            unitData.IsSummon = true;
            // The summon gets a fresh IID from the battle's generator, and its level and quality
            // mirror the caster's.
            unitData.Refresh(new DData("IID", battleField.IDGenerater.Get(), "UnitId", unitId, "Level", master.UnitData.Level, "Quality", master.UnitData.Quality));
            unitData.MasterID = master.Id;
            unitData.MasterSkill = skillData.SkillID;
            // Both camps copy the caster's RealCamp.
            unitData.RealCamp = unitData.BattleCamp = master.UnitData.RealCamp;
            SubUnit summon = SubUnit.Create(team, unitData, position);
            summon.OnDead += () =>
            {
                // The refresh is skipped if the skill data has been disposed by the time the
                // summon dies.
                if (!skillData.IsDisposed)
                {
                    skillData.RefreshSummon();
                }
            };
            if (unitData.ExistLiveTime)
            {
                // The id is captured rather than the unit, so the timer looks the unit up when it
                // fires and does nothing if no unit is found.
                long summonId = summon.Id;
                // The timer fires at the current fixed time plus LifeTime in milliseconds; for
                // example, at 10000 ms with a 5 s life it fires at 15000.
                battleField.FrameTimer.Delay(battleField.FrameTimer.FixedMSTime + unitData.LifeTime.MilliSec(), () => battleField.GetUnit(summonId)?.ForceDead(0, 0));
            }
            return summon;
        }

        /// <summary>
        /// 单位有可委任给队伍的技能时返回 true，skill 为该技能
        /// </summary>
        public bool IsCanAppoint(UnitEns unit, ref int skill)
        {
            // An unknown unit config gives 0, so the result is false.
            skill = UnitConfigCategory.Instance.Get(unit.UnitId)?.AppointSkill ?? 0;
            return skill > 0;
        }
    }
}
