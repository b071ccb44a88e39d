/*
 * Drives the theme boss. A sync message imports boss state into the theme's handler, and a battle
 * runs a real fight and records its damage and reached stage. A sweep repeats the role's best
 * damage and stage without fighting, and receive hands out rewards through the handler. Battle and
 * sweep both need an open theme and a passing challenge check. Both push damage to the handler
 * before changing the role's theme, and both grant every stage reward up to the reached step.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		public static async ETTask MSG_CS2G_THEME_BOSS_SYNC(this ThemeComponent self, DData args)
		{
			// Does nothing when no handler exists for the id.
			self.GetHandler<Theme_ThemeBoss>(args.QueryInt("id"))?.Import(args);
			await ETTask.CompletedTask;
		}

		/// <summary>
		/// 挑战
		/// </summary>
		public static async ETTask<DData> CMD_THEME_BOSS_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var handler = self.GetHandler<Theme_ThemeBoss>(themeId);
			if (handler == null) return ResponseUtil.CommonError("Data_Error");
			
			var theme = role.GetTheme<ThemeBoss>(themeId);
			if (theme?.IsOpening() != true) return ResponseUtil.CommonError("Activity_Over");
			
			string ret = handler.CheckChallenge(theme);
			if (!ret.IsNullOrEmpty()) return ResponseUtil.CommonError(ret);

			var player = role.Player;
			long seed = IdGenerater.GenerateId();
			var battleType = BattleType.ThemeBoss;
			// The battle is registered with a fresh seed and filled with the theme id and the
			// handler's current stage before the fight is queried.
			player.AddBattle(battleType, seed, TeamType.Attack);
			player.AddBattleFills(battleType, new DData("cpt", themeId, "lv", handler.Stage));
			var battleResult = await BattleHelper.QueryBattle(battleType, player, args);
			if (!ErrType.IsSuccess(battleResult))
				return player.CommonError(battleType, battleResult);
			DData resultDb = battleResult.QueryData("resultDb");
			DData logDb = battleResult.QueryData("logDb");
			// The reached stage and the damage come from the fight log, not from the client's
			// arguments.
			int step = logDb.QueryInt("checkStep");
			long damage = logDb.QueryLong("checkDamage");
			player.RemoveBattle(battleType);
			
			// If the handler rejects the damage, its error is returned and the role's counters,
			// rank and rewards stay unchanged.
			var addDamage = await handler.AddDamageAsync(role, damage);
			if (!ErrType.IsSuccess(addDamage)) return addDamage;

			theme.BattleUse++;
			theme.AccuDamage += damage;
			// ProgValue mirrors the accumulated damage, converted with Long2Int.
			theme.ProgValue = MathUtil.Long2Int(theme.AccuDamage);
			// Only a strictly higher single-fight damage counts as a new record and enters the
			// ranking.
			bool newRecord = theme.BossDamage < damage;
			if (newRecord)
			{
				theme.BossDamage = damage;
				self.TryInsertRank(role, theme, damage, handler.RankDate);
			}

			if (theme.BossStep < step)
				theme.BossStep = step;

			// Stage rewards are paid for each stage from 1 to the reached step, stopping at the
			// first missing config. Reward holds (item, amount) pairs.
			for (int i = 1; i <= step; i++)
			{
				var cfg = ThemeBossConfigCategory.Instance.GetConfig(themeId, i);
				if (cfg == null) break;
				var reward = cfg.Reward;
				for (int j = 0; j < reward.Length; j += 2)
				{
					role.GiveBonus(reward[j], reward[j + 1], "活动Boss");
				}
			}
			
			var result = new DData("bonus", role.ExportBonus());
			result.SetLong("seed", seed);
			result.Set("resultDb", resultDb);
			// isNewRecord is written only when it is true.
			if (newRecord)
				result.SetBoolean("isNewRecord", newRecord);
			
			TA.LogThemeBoss(player.Role, handler, 500, new DData("damage", damage));
			return result;
		}

		/// <summary>
		/// 扫荡
		/// </summary>
		public static async ETTask<DData> CMD_THEME_BOSS_SWEEP(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var handler = self.GetHandler<Theme_ThemeBoss>(themeId);
			if (handler == null) return ResponseUtil.CommonError("Data_Error");
			
			var theme = role.GetTheme<ThemeBoss>(themeId);
			if (theme?.IsOpening() != true) return ResponseUtil.CommonError("Activity_Over");
			
			// The extra true argument marks this as a sweep for the challenge check.
			string ret = handler.CheckChallenge(theme, true);
			if (!ret.IsNullOrEmpty()) return ResponseUtil.CommonError(ret);

			// A sweep counts the best recorded damage again, with no rank update and no new
			// record.
			var addDamage = await handler.AddDamageAsync(role, theme.BossDamage);
			if (!ErrType.IsSuccess(addDamage)) return addDamage;
			theme.BattleUse++;
			
			theme.AccuDamage += theme.BossDamage;
			theme.ProgValue = MathUtil.Long2Int(theme.AccuDamage);
			
			for (int i = 1; i <= theme.BossStep; i++)
			{
				var cfg = ThemeBossConfigCategory.Instance.GetConfig(themeId, i);
				if (cfg == null) break;
				var reward = cfg.Reward;
				for (int j = 0; j < reward.Length; j += 2)
				{
					role.GiveBonus(reward[j], reward[j + 1], "活动Boss");
				}
			}
			
			TA.LogThemeBoss(role, handler, 501);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 领取奖励
		/// </summary>
		public static async ETTask<DData> CMD_THEME_BOSS_RECEIVE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			bool isFill = args.QueryBoolean("isFill");
			var theme = role.GetTheme<ThemeBoss>(themeId);
			if (theme?.IsOpening() != true) return ResponseUtil.CommonError("Activity_Over");
			var handler = self.GetHandler<Theme_ThemeBoss>(themeId);
			if (handler?.IsOpening() != true)  return ResponseUtil.CommonError("Activity_Expired");
			// Fill requests are refused while ReceiveStep is still 0.
			if (isFill && theme.ReceiveStep == 0) return ResponseUtil.CommonError("Data_Error");
			
			string ret = handler.ReceiveAllReward(role, theme, isFill);
			if (!ret.IsNullOrEmpty())  return ResponseUtil.CommonError(ret);
			return ResponseUtil.Success;
		}
	}
}
