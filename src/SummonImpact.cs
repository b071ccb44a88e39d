/*
 * Summons units for a skill release and makes them the release's new targets. It reads Position
 * and InSelf, ensures the skill's SummonUnit and InSummonUnit arrays exist, refreshes them and
 * caps the count at SummonUpper. For each summon it picks a row, chooses a spawn path, records the
 * unit, fires SummonSkill triggers and adds the unit's MaxHp to UpdateHp when that key exists. It
 * waits between summons, and at the end it disposes the old SkillTargets array and replaces it.
 */
using ETModel;
using UnityEngine;

namespace ETHotfix
{
	public class SummonImpact : AImpactEffect
	{
		public override bool ResetTargets => true;
		
		protected override async ETTask<bool> ExecuteArray(BaseBattleField battleField, long releaseID, LongArray targets)
		{
			if (battleField.UnAvailableSkill(releaseID))
				return false;
			
			var releaseData = battleField.SkillRelease.Get(releaseID);
			var skillData   = releaseData.Query<SkillData>("SkillData");
			var position    = releaseData.Query<Fix3>("Position");
			var inSelf = releaseData.QueryBoolean("InSelf", false);

			// With SummonNum 0 nothing is summoned: AfterRelease is called and SkillTargets is
			// left unchanged.
			if (skillData.SummonNum == 0)
			{
				skillData.AfterRelease(releaseID);
				return true;
			}
			//创建英雄在BOSS转身的左边1米
			if (skillData.Config.HitBackDist != 0f)
			{
				// An offset spawn point also clears InSelf.
				position += skillData.Forward * skillData.Config.HitBackDist * Fix3.right;
				inSelf   =  false;
			}

			if (skillData.SummonUnit == null)
			{
				skillData.SummonUnit = LongArray.Create(skillData.SummonNum, true);
			}

			if (skillData.InSummonUnit == null)
			{
				skillData.InSummonUnit = LongArray.Create(skillData.SummonNum, true);
			}

			skillData.RefreshSummon(); //刷新召唤记录
			
			int realSummon = skillData.SummonNum;
			if (skillData.Config.SummonUpper > 0) //限制到上限
			{
				// Example: SummonNum 3 with SummonUpper 5 and 4 units already recorded gives 1.
				// With 5 or more recorded, the result is 0 or less and the loop does not run.
				realSummon = Mathf.Min(realSummon, skillData.Config.SummonUpper - skillData.SummonUnit.Length);
			}

			var existSkill = skillData.SkillComponent.ExistTriggerSkill(RefTriggerType.SummonSkill, releaseID);
			
			var newTargets = LongArray.Create(realSummon, true);
			for (int i = 0; i < realSummon; i++) //召唤
			{
				if (battleField.UnAvailableSkill(releaseID))
					break;
				int unitId = skillData.SummonId;
				var summonConfig = UnitConfigCategory.Instance.Get(unitId);
				if (summonConfig == null)
					continue;
				
				// 确认投放行
				int indexRow = -1;
				// An explicit SummonRows entry for index i takes priority. Otherwise, InSelf or
				// relative skills spread summons over the map's maximum rows: a random row for a
				// single summon, or evenly spaced rows; for example, 10 rows and 2 summons give
				// rows 4 and 9.
				if (skillData.Config.SummonRows.Length > i)
				{
					indexRow = skillData.Config.SummonRows[i];
				}else if (inSelf || skillData.IsRelative)
				{
					// 裂变，形成队列
					var row = SingleComponent<MapComponent>.Instance.GetMaxRow(summonConfig.UnitSite);
					if (skillData.SummonNum == 1)
					{
						indexRow = skillData.Unit.Random.Next(row);
					}
					else
					{
						var count = row / realSummon;
						indexRow = (i + 1) * count - 1;
					}
				}

				SubUnit summon = null;
				// 投放方式
				if (skillData.IsRelative)
				{
					// Relative skills spawn at position plus MagicPos only when InSelf is set and
					// a parent skill exists that is not a Summon type. Every other relative case
					// falls through to LoadSummon below.
					if (inSelf)
					{
						//有父级技能，并且本身不是召唤技能，则激活肉身
						var parentSkill = skillData.GetParent<SkillData>();
						if (parentSkill != null
						    && parentSkill.Config.SkillType != SkillType.Summon)
						{
							summon = SingleComponent<SkillHelper>.Instance.LoadSummonEx(skillData, unitId, position + skillData.MagicPos, releaseID);
						}
					}
				}
				else
				{
					// Absolute path: without InSelf, several summons with no row yet are spread
					// over 8 air rows or 10 land rows. For example, 3 land summons use rows 2, 5
					// and 8. A chosen row then sets position.y.
					if (!inSelf) //投放在自己身上不考虑行数
					{
						//走系统计算
						if (indexRow < 0 && skillData.SummonNum > 1)
						{
							var row = (summonConfig.UnitSite == (int) MapSite.Air ? 8 : 10) / realSummon;
							indexRow = (i + 1) * row - 1;
						}

						if (indexRow >= 0)
						{
							position.y = SingleComponent<MapComponent>.Instance.GetLoadY(indexRow, summonConfig.UnitSite != (int)MapSite.Air, skillData.BattleField);
						}
						
						summon = SingleComponent<SkillHelper>.Instance.LoadSummonEx(skillData, unitId, position, releaseID);
					}
				}
				//默认方式
				summon ??= SingleComponent<SkillHelper>.Instance.LoadSummon(skillData, unitId, indexRow, releaseID);
				
				skillData.SummonUnit.Add(summon.Id); //之事，清除的管理
				newTargets.Add(summon.Id);
				if (existSkill)
				{
					skillData.SkillComponent.OnTriggerSkill(RefTriggerType.SummonSkill,releaseID, summon);
				}
				// The key is only present when a caller such as SplitImpact has seeded it, so
				// plain summons do not create it.
				if (releaseData.ContainsKey("UpdateHp"))
				{
					releaseData.AddLong("UpdateHp", summon.MaxHp);
				}

				// A short wait between summons, followed by an availability recheck. Breaking out
				// here still stores the summons already made as the new targets.
				await skillData.BattleField.FrameTimer.WaitAsync(1);
				if (battleField.UnAvailableSkill(releaseID))
					break;
			}
			
			//传入的目标数组释放，相当于变形
			var oldTargets = releaseData.Query<LongArray>("SkillTargets");
			oldTargets?.Dispose();
			releaseData.Set("SkillTargets", newTargets);
			
			return true;
		}

		protected override async ETTask<bool> Execute(BaseBattleField battleField, long releaseID, SubUnit target)
		{
			await ETTask.CompletedTask;
			return true;
		}
	}
}
