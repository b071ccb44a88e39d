/*
 * Handles client commands for several theme activities: rally puzzle, rally draw, rally rush
 * betting, theme rush, rally match arena, the valentine quiz and welcome-back rewards. Most CMD_
 * handlers follow the same sequence. They resolve the role's theme from the ID in args and run a
 * Check* validator that returns an error string or null. Only then do they spend items or
 * diamonds, change theme counters and grant bonus, which role.ExportBonus collects for the reply.
 * Rally match commands either forward args to the zone server through Api.Zone.SendZone when the
 * theme is a cross match, or call the local Theme_RallySingleMatch helpers at the end of that
 * region. CMD_RALLY_MATCH_CHALLENGE reads the opponent that CMD_RALLY_MATCH_OPPONENT registered
 * with player.AddBattle, then removes it with RemoveBattle.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		public static async ETTask<DData> CMD_THEME_BOSS_SYNC(this ThemeComponent self, Role role, DData args)
		{
			// The null-conditional call skips the sync when no boss handler exists for the ID, and
			// success is returned either way.
			self.GetHandler<Theme_ThemeBoss>(args.QueryInt(DKey.ID))?.SyncRole(role);
			return await ResponseUtil.SuccessTask();
		}

		#region ETModel.ThemeRally

		/// <summary>
		/// Reveals one random unrevealed cell of a 25-cell puzzle for 100 of the configured item.
		/// It then bonuses the cell, any row, column or diagonal that cell completes, and a final
		/// prize once all 25 cells are bonused.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_PUZZLE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyPuzzle>(args.QueryInt(DKey.ID));
			var err = CheckRallyPuzzle(self, role, theme);
			if (err != null) { return ResponseUtil.CommonError(err); }
			var cfg = theme.GetConfig();
			role.CostItem(cfg.GetItem(), 100, cfg.Name, true);
			var handler = self.GetHandler(theme.ID);
			var result = new DData();
			const int MAX = 25;
			// rdNo is drawn with the count of still-unbonused cells as its bound; it says how many
			// further unbonused cells to skip past the first one.
			var rdNo = RandomX.I.Next(MAX - RallyPuzzle.BonusFlag.TotalTrue(theme, MAX));
			// Trace: with cells 1-3 bonused, no starts at 4; rdNo 2 walks to 5 (rdNo 1), then 6
			// (rdNo 0), so cell 6 is chosen; rdNo 0 keeps cell 4.
			int no = theme.FirstUnBonus(MAX);
			if (rdNo > 0)
			{
				for (int i = no + 1; i <= MAX; i++)
				{
					if (!theme.IsBonused(i))
					{
						no = i;
						if (--rdNo <= 0)
						{
							break;
						}
					}
				}
			}
			result.Set("no", no);
			handler.DoBonus(role, no);
			// no is passed by ref, so each later group check works from whatever value the
			// previous call left in it.
			CheckGroupBonus(role, theme, handler, CommonConfig.RallyPuzzleRule.GetRow(no), ref no);
			CheckGroupBonus(role, theme, handler, CommonConfig.RallyPuzzleRule.GetColumn(no), ref no);
			CheckGroupBonus(role, theme, handler, CommonConfig.RallyPuzzleRule.GetDiagonal(no), ref no);
			CheckGroupBonus(role, theme, handler, CommonConfig.RallyPuzzleRule.GetDiagonalX(no), ref no);
			// Once every cell is bonused, the extra prize is granted under the theme's max number.
			if (theme.TotalBonused(MAX) >= MAX)
			{
				handler.DoBonus(role, theme.GetMaxNo());
			}
			result.Set("bonus", role.ExportBonus());
			return result;
		}

		/// <summary>
		/// Stores the validated favored number in ProgValue3, which CMD_RALLY_DRAW later reads to
		/// choose the rank entry it credits.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_DRAW_SET_FAVOR(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyDraw>(args.QueryInt(DKey.ID));
			var no = args.QueryInt(DKey.No);
			var err = CheckRallyDrawFavor(self, role, theme, no);
			if (err != null) { return ResponseUtil.CommonError(err); }
			theme.ProgValue3 = no;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_RALLY_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyDraw>(args.QueryInt(DKey.ID));
			var num = args.QueryInt(DKey.Num);
			var err = CheckRallyDraw(self, role, theme, num);
			if (err != null) { return ResponseUtil.CommonError(err); }
			// If DoDraw fails, no rank score is added.
			if (!await DoDraw(self, role, theme, num, CommonConfig.RallyDrawExtraItems))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			var no = theme.ProgValue3;
			// Each draw is worth 10 rank points, credited to the entry built from the favor
			// number: num 10 adds 100.
			self.TryIncrementRankScore(1998, theme.ID, RankConfig.ToRankGuid(no, 1000), num * 10, theme.StartTime);
			return role.ExportBonus();
		}

		/// <summary>
		/// Toggles a bet for one round. An empty slot (0) records the bet and spends one coin,
		/// ordinary before senior. An existing bet is cleared to 0 and one coin is refunded.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_RUSH_BET(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyRush>(id);
			var handler = self.GetHandler<Theme_RallyRush>(id);
			// The handler's timer is required by both the bet check and the module update, so a
			// missing timer is rejected first.
			if (handler == null || handler.Timer == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			var no = args.QueryInt(DKey.No);
			var round = args.QueryInt(DKey.Round);
			var err = CheckRallyRushBet(self, role, theme, handler.Timer, round, no);
			if (err != null) { return ResponseUtil.CommonError(err); }
			if (theme.GetBetting(round) == 0)
			{
				theme.DailyTimes++;
				theme.SetBetting(round, no);
				if (theme.BetCoin > 0)
				{
					theme.BetCoin--;
				}
				else if (theme.SeniorBetCoin > 0)
				{
					theme.SeniorBetCoin--;
				}
			}
			else
			{
				no = 0;
				theme.DailyTimes--;
				theme.SetBetting(round, no);
				// The refund type depends on the count after the decrement. Cancelling the 7th bet
				// leaves 6 and refunds a senior coin; cancelling the 3rd leaves 2 and refunds an
				// ordinary coin.
				if (theme.DailyTimes >= 6)
				{
					theme.SeniorBetCoin++;
				}
				else
				{
					theme.BetCoin++;
				}
			}
			// The module receives the final no, which is 0 when the bet was cleared.
			self.GetModule<RallyRushModule>(nameof(RallyRush)).SetBetting(role, theme, round, no);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_RALLY_RUSH_EASY(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyRush>(id);
			var handler = self.GetHandler<Theme_RallyRush>(id);
			if (handler == null || handler.Timer == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			var err = CheckRallyRushEasy(self, role, theme, handler.Timer);
			if (err != null) { return ResponseUtil.CommonError(err); }
			// Opponent data is loaded into the theme before the easy view is exported.
			await role.Player.LoadRallyRushOpposite(theme, handler.Timer);
			return theme.ExportEasy();
		}

		/// <summary>
		/// Needs no theme lookup or validation. A positive round returns that round's seed, and a
		/// non-positive seed becomes Data_Error. Any other round returns the full seed list.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_RUSH_SEED(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var round = args.QueryInt(DKey.Round);
			var module = self.GetModule<RallyRushModule>(nameof(RallyRush));
			if (round > 0)
			{
				var seed = module.GetMatchSeed(id, round);
				if (seed <= 0)
				{
					return ResponseUtil.CommonError("Data_Error");
				}
				else
				{
					return new DData(DKey.Seed, seed);
				}
			}
			else
			{
				return new DData(DKey.List, module.GetMatchSeed(id));
			}
		}

		/// <summary>
		/// Charges num diamonds and grants num of the puzzle's configured item, one for one.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_BUY_PUZZLE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyPuzzle>(args.QueryInt(DKey.ID));
			var num = args.QueryInt(DKey.Num);
			var err = CheckBuyPuzzle(self, role, theme, num);
			if (err != null) { return ResponseUtil.CommonError(err); }
			var cfg = theme.GetConfig();
			role.UseDiamond(num, cfg.Name);
			role.GiveBonus(cfg.GetItem(), num, cfg.Name);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Only counts of 1 and 10 are accepted; any other value falls through to the error reply
		/// after the switch.
		/// </summary>
		public static async ETTask<DData> CMD_THEME_RUSH_USE(this ThemeComponent self, Role role, DData args)
		{
			var costNum = args.QueryInt(DKey.Num);
			switch (costNum)
			{
				case 1:
				case 10:
					var theme = role.GetTheme(args.QueryInt(DKey.ID));
					var err = CheckRushUse(self, role, theme, costNum);
					if (err != null) { return ResponseUtil.CommonError(err); }
					var cfg = theme.GetConfig();
					var name = cfg.Name;
					role.Cost(cfg.GetItem(), costNum, name);
					theme.ProgValue += costNum;
					role.AddThemeProg(ActivityTaskRefreshType.GardenExchange, costNum);
					// Module progress grows ten times faster than the cost: 10 items add 100.
					self.GetModule<ThemeRushModule>(nameof(ThemeRush)).AddProgress(theme, costNum * 10);
					var configs = CastleRushConfigCategory.Instance.GetGroup(cfg.GroupId);
					// Performs one weighted pick per item spent; a pick that returns null grants
					// nothing for that draw.
					for (; costNum > 0; --costNum)
					{
						var model = RandomX.I.Select(configs, v => v.Weight);
						if (model != null)
						{
							role.GiveBonus(model.GetFirstBonus(), name);
						}
					}
					return new DData(DKey.Bonus, role.ExportBonus());
			}
			return ResponseUtil.CommonError("传入数量错误！");
		}

		#endregion

		#region ETModel.ThemeRallyMatch

		/// <summary>
		/// A cross-match theme is sent to the zone server with args unchanged; otherwise the local
		/// top list is read.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_ROLES(this ThemeComponent self, Role role, DData args)
		{
			var themeID = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyMatch>(themeID);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				return await Api.Zone.SendZone(theme.StartTime, 12001, args);
			}
			return await self.GetRallyMatchRoles(themeID);
		}

		/// <summary>
		/// Buys weaken levels for one round and rank, paid with either diamonds or item 1430. The
		/// request is capped by the per-rank limit from the round config.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_WEAK(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyMatch>(args.QueryInt(DKey.ID));
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			var times = args.QueryInt(DKey.Num);
			var rank = args.QueryInt(DKey.Rank); 
			var round = args.QueryInt(DKey.Round);
			var useDia = args.QueryBoolean(DKey.Diamond);
			var weak = theme.GetWeaken(round, rank);
			var cMax = theme.GetConfig().GetCategory().GetConfig(round).QueryInt($"Rank{rank}");
			if (weak >= cMax)
			{
				return ResponseUtil.CommonError("Rally_Match_Weaken");
			}
			// Clamp to the remaining allowance: with limit 5, current 3 and a request for 4, times
			// becomes 2.
			times = Math.Min(times, cMax - weak);
			if (times <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			if (useDia)
			{
				var diaNum = 0;
				// Diamond price rises with the lifetime purchase count in WT: with WT 2 and times
				// 2, the cost is GetWeakenCost(2) plus GetWeakenCost(3).
				for (int i = 0; i < times; ++i)
				{
					diaNum += theme.GetWeakenCost(theme.GetInt(DKey.WT) + i);
				}
				if (!role.CheckDiamond(diaNum))
				{
					return ResponseUtil.CommonError("NotEnough_Diamond");
				}
				else
				{
					// WT advances by the number bought, so the next purchase continues the price
					// sequence.
					theme.SetInt(DKey.WT, theme.GetInt(DKey.WT) + times);
					role.UseDiamond(diaNum, theme.GetConfig().Name);
				}
			}
			else
			{
				if (!role.Player.Role.CheckCost(1430, times))
				{
					return ResponseUtil.CommonError("NotEnough_Item");
				}
				else
				{
					role.CostItem(1430, times, theme.GetConfig().Name, true);
				}
			}
			// The weaken is recorded only after payment succeeds on either path.
			theme.AddWeaken(round, rank, times);
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// Finds an opponent for a chapter. Only a non-free chapter (Star 0) needs a diamond check
		/// here, and nothing is spent yet.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_OPPONENT(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<RallyMatch>(args.QueryInt(DKey.ID));
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Expired");
			}
			var round = args.QueryInt(DKey.Round);
			var no = args.QueryInt(DKey.No);
			var cfg = RallyMatchChapterConfigCategory.Instance.GetConfig(no, round) as RallyMatchChapterConfig;
			var canFree = cfg.Star > 0;
			if (!canFree
				&& !role.CheckDiamond(theme.GetChallengeCost()))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}
			DData reply;
			if (theme.IsCrossMatch())
			{
				reply = await Api.Zone.SendZone(theme.StartTime, 12002, args);
			}
			else
			{
				reply = await self.RallyMatchRoleTeam(theme.ID, args.QueryInt(DKey.Rank));
			}
			if (ErrType.IsSuccess(reply))
			{
				// On success, a fresh id becomes the battle seed and is stored with the opponent,
				// so the later challenge can fetch the enemy with GetBattleEnemy.
				var seed = IdGenerater.GenerateId();
				var opponent = reply.QueryData(DKey.Opponent);
				role.Player.AddBattle(BattleType.RallyMatch, seed, opponent);
				reply.Add(DKey.Seed, seed);
			}
			return reply;
		}

		/// <summary>
		/// Runs the battle against the registered opponent, settles it through BalanceBattle, and
		/// then updates progress counters and payment.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_CHALLENGE(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyMatch>(id);
			if (theme?.IsOpening() != true)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			var round = args.QueryInt(DKey.Round);
			var rank = args.QueryInt(DKey.Rank);
			var no = args.QueryInt(DKey.No);
			var cfg = RallyMatchChapterConfigCategory.Instance.GetConfig(no, round) as RallyMatchChapterConfig;
			var canFree = cfg.Star > 0;
			if (!canFree)
			{
				var cost = theme.GetChallengeCost();
				if (!role.CheckDiamond(cost))
				{
					return ResponseUtil.CommonError("NotEnough_Diamond");
				}
			}
			var type = BattleType.RallyMatch;
			var player = role.Player;
			var myTeamDb = player.GetTeamDb(TeamType.ArenaDefence);
			var enemyTeamDb = player.GetBattleEnemy(type);
			args.Set(DKey.Team, myTeamDb);
			// Weaken only applies in chapters with stars; arena chapters (Star 0) fight at 0.
			args.Set(DKey.Weaken, canFree ? theme.GetWeaken(round,rank) : 0);
			var battle = await BattleHelper.QueryBattle(type, player, args, BattleCheckKind.Battle);
			if (!ErrType.IsSuccess(battle))
			{
				return battle;
			}
			var result = battle.QueryData(DKey.ResultDb);
			var battleDb = battle.QueryData(DKey.LogDb);
			// Stat is copied from the request args when the battle log lacks it.
			if (battleDb.QueryData(DKey.Stat) == null)
			{
				// 向前兼容
				battleDb.SetData(DKey.Stat, args.QueryData(DKey.Stat));
			}
			var isWin = battleDb.QueryBoolean("iswin");
			var oppoId = enemyTeamDb.QueryLong(DKey.ActorId);
			// The opponent id is converted with RadixHelper.UID, the same way
			// RallyMatchReplacePlayer converts it.
			var rallyResult = await BattleResult.GetRallyMatchBattleResult(player.Guid, RadixHelper.UID(oppoId), round, no, isWin);
			battleDb.Set(nameof(RallyMatch), rallyResult);
			var balance = await BalanceBattle(role, isWin, theme, round, no, rank, battleDb);
			// A failed settlement returns before progress, diamond cost and battle removal, so the
			// registered battle remains.
			if (!ErrType.IsSuccess(balance))
			{
				return balance;
			}
			balance.Set(DKey.LogDb, battle);
			balance.Set(DKey.ID, id);
			if (isWin && Define.CheckTeam)
			{
				balance.Set(DKey.Team, myTeamDb);
				balance.Set(DKey.SVer, BattleMgr.FVersion);
			}
			// Every settled challenge adds 1 to ProgValue and ProgValue2; ProgValue3 counts wins
			// only.
			theme.ProgValue += 1;
			theme.ProgValue2 += 1;
			if (isWin)
			{
				theme.ProgValue3 += 1;
			}
			if (!canFree)
			{
				// Diamonds are charged after the battle, using the cost as it stands now.
				// JoinTimes counts only these paid challenges.
				role.UseDiamond(theme.GetChallengeCost(), theme.GetConfig().Name);
				theme.JoinTimes++;
			}
			// Clears the battle entry created by CMD_RALLY_MATCH_OPPONENT.
			player.RemoveBattle(type);
			return balance;
		}

		/// <summary>
		/// Settles a rally match battle from the chapter config. A winning star chapter records its
		/// star value for the round and rank. A winning arena chapter (Star 0) records 5 and swaps
		/// the player into the opponent's rank, locally or on the zone server. Losses change no
		/// state, and the reply echoes the inputs.
		/// </summary>
		private static async ETTask<DData> BalanceBattle(Role role, bool isWin, RallyMatch theme, int round,
			int no, int rank, DData battleDb)
		{
			if (!theme.GetConfig().GetCategory2<RallyMatchChapterConfigCategory>().GetConfigs(round)
				.TryGetValue(no, out var cfg))
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			if ((cfg as RallyMatchChapterConfig).Star > 0)
			{
				if (isWin)
				{
					theme.SetArena(round, rank, (cfg as RallyMatchChapterConfig).Star);
				}
			}
			else
			{
				var oppoId = role.Player.GetBattleEnemy(BattleType.RallyMatch).QueryLong(DKey.ActorId);
				// 替换竞技场玩家
				if (isWin)
				{
					theme.SetArena(round, rank, 5);
					var replace = new DData();
					replace.Set(DKey.Rank, rank);
					replace.Set(DKey.ID, theme.ID);
					replace.Set(DKey.Guid, role.Guid);
					replace.Set(DKey.Opponent, oppoId);
					DData replaced = null;
					if (theme.IsCrossMatch())
					{
						replaced = await Api.Zone.SendZone(theme.StartTime, 12003, replace);
					}
					else
					{
						replaced = await SingleComponent<ThemeComponent>.Instance.RallyMatchReplacePlayer(replace);
					}
					// A failed swap returns its error, which the caller passes on before charging
					// anything.
					if (!ErrType.IsSuccess(replaced))
					{
						return replaced;
					}
				}
			}
			var result = new DData();
			result.Set("isWin", isWin);
			result.Set(DKey.Round, round);
			result.Set(DKey.Rank, rank);
			result.Set(DKey.No, no);
			return result;
		}

		/// <summary>
		/// Claims every star box of the round whose star requirement is met and that is not yet
		/// claimed. Several boxes can be claimed in one call, and repeat calls skip claimed ones.
		/// The reply does not include the exported bonus.
		/// </summary>
		public static async ETTask<DData> CMD_RALLY_MATCH_STARBOX(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var no = args.QueryInt(DKey.No);
			var round = args.QueryInt(DKey.Round);
			var theme = role.GetTheme<RallyMatch>(id);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			var star = theme.GetMatchRoundStar(round);
			foreach (var kvp in theme.GetConfig().GetCategory3<RallyMatchBoxConfigCategory>().GetConfigs(round))
			{
				if (star >= (kvp.Value as RallyMatchBoxConfig).Star && !theme.IsBonused(kvp.Value.Id))
				{
					var bonus = kvp.Value.GetBonusInfos();
					role.GiveBonus(bonus, theme.GetConfig().Name);
					theme.SetBonused(kvp.Value.Id, true);
				}
			}
			return await ResponseUtil.SuccessTask();
		}

		public static async ETTask<DData> CMD_RALLY_MATCH_SELFRANK(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyMatch>(id);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				// The role guid is added to args so the zone request can name the player.
				args.Add(DKey.Guid, role.Guid);
				return await Api.Zone.SendZone(theme.StartTime, 12004, args);
			}
			return await self.GetRallyMatchPlayerRank(id, role.Guid);
		}

		public static async ETTask<DData> CMD_RALLY_MATCH_MODEL(this ThemeComponent self, Role role, DData args)
		{
			var id = args.QueryInt(DKey.ID);
			var theme = role.GetTheme<RallyMatch>(id);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			if (theme.IsCrossMatch())
			{
				return await Api.Zone.SendZone(theme.StartTime, 12005, args);
			}
			return await self.GetRallyMatchModel(id);
		}

		/// <summary>
		/// The local helpers from here to the end of the region serve the non-cross path. A null
		/// top list is reported as Activity_NoOpen.
		/// </summary>
		public static async ETTask<DData> GetRallyMatchRoles(this ThemeComponent self, int themeId)
		{
			var single = self.GetHandler<Theme_RallySingleMatch>(themeId);
			var roles = await single.GetTopListAsync();
			if (roles == null)
			{
				return ResponseUtil.CommonError("Activity_NoOpen");
			}
			return new DData(DKey.List, roles);
		}

		public static async ETTask<DData> RallyMatchRoleTeam(this ThemeComponent self, int themeId, int rank)
		{
			var single = self.GetHandler<Theme_RallySingleMatch>(themeId);
			return await single.GetTeamAsync(rank);
		}

		/// <summary>
		/// Applies an arena win through DefeatOpponent, whose error string is returned as a
		/// failure. On success it looks up both names and broadcasts them with the rank.
		/// </summary>
		public static async ETTask<DData> RallyMatchReplacePlayer(this ThemeComponent self, DData args)
		{
			var guid =args.QueryString(DKey.Guid);
			var rank = args.QueryInt(DKey.Rank);
			var opponent = RadixHelper.UID(args.QueryLong(DKey.Opponent));
			var single = self.GetHandler<Theme_RallySingleMatch>(args.QueryInt(DKey.ID));
			var error = single.DefeatOpponent(guid, rank, opponent);
			if (error != null) { return ResponseUtil.CommonError(error); }
			var playerName = await Api.Figure.GetNameAsync(guid);
			var oppoName = await Api.Figure.GetNameAsync(opponent);
			Api.Horn.SendDist(HornType.RallyMatchReplace, rank, playerName, oppoName);
			return await ResponseUtil.SuccessTask();
		}

		public static async ETTask<DData> GetRallyMatchPlayerRank(this ThemeComponent self, int themeId, string guid)
		{
			var single = self.GetHandler<Theme_RallySingleMatch>(themeId);
			int rank = await single.QueryRankAsync(guid);
			return new DData(DKey.Rank, rank);
		}

		public static async ETTask<DData> GetRallyMatchModel(this ThemeComponent self, int themeId)
		{
			var single = self.GetHandler<Theme_RallySingleMatch>(themeId);
			var roleInfo = await single.GetTopModelAsync();
			return new DData(DKey.Role, roleInfo);
		}
		#endregion

		#region ETModel.ThemeValentine

		/// <summary>
		/// Counts a join and calls TryBalance(true) before GenerateAll builds the new question set.
		/// </summary>
		public static async ETTask<DData> CMD_VALENTINE_QUESTION_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ValentineQuestion>(args.QueryInt(DKey.ID));
			var err = CheckValentineQuestionStart(self, role, theme);
			if (err != null) { return ResponseUtil.CommonError(err); }
			theme.JoinTimes += 1;
			theme.TryBalance(true);
			theme.GenerateAll();
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_VALENTINE_QUESTION_VERIFY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ValentineQuestion>(args.QueryInt(DKey.ID));
			var index = args.QueryInt("p1");
			// QuestionIndex is read through a null check because theme is validated inside
			// CheckValentineQuestionVerify.
			var err = CheckValentineQuestionVerify(self, role, theme, theme?.QuestionIndex ?? 0);
			if (err != null) { return ResponseUtil.CommonError(err); }
			var questionId = theme.GetQuestionValue(theme.QuestionIndex);
			var pool = ThemeQuestionPoolConfigCategory.Instance.GetConfig(theme.ID, questionId);
			theme.SetQuestionFinish(theme.QuestionIndex);
			// p1 is the chosen option position; the loop below finds which of positions 1-4 holds
			// the answer and leaves 0 if none does.
			var isCorrect = theme.GetRandomList(index) == pool.Answer;
			int correctIndex = 0;
			for (var i = 1; i <= 4; i++)
			{
				if (theme.GetRandomList(i) == pool.Answer)
				{
					correctIndex = i;
					break;
				}
			}
			if (isCorrect)
			{
				var now = DateMgr.Game.Now;
				// Scoring uses OverTime minus now. With 7 seconds left, leftTime is 3 and a
				// correct answer scores 15 - 3 = 12; with 10 or more left it scores 15.
				var leftTime = 10 - ((int)theme.OverTime - now);
				leftTime = Math.Max(0, leftTime);
				// After question 10, a correct answer is worth a flat 5.
				var addScore = theme.QuestionIndex > 10
					? 5 : 15 - leftTime;
				theme.Score += addScore;
				theme.DailyScore += addScore;
				theme.TotalScore += addScore;
			}
			else if (theme.QuestionIndex <= 10)
			{
				// 回答错误仍旧给分
				var addScore = 5;
				theme.Score += addScore;
				theme.DailyScore += addScore;
				theme.TotalScore += addScore;
			}

			var result = new DData();
			// Play continues after a correct answer, or after any answer within the first 10
			// questions, if TryContinue allows it. Otherwise the session is balanced and the bonus
			// is exported.
			if ((isCorrect || theme.QuestionIndex <= 10) 
				&& theme.TryContinue(theme.QuestionIndex, ThemeQuestionPoolConfigCategory.Instance.GetMaxIndex(theme.ID)))
			{
				result.Set(DKey.Continue, true);
			}
			else if (theme.TryBalance(false))
			{
				result.Set(DKey.Finish, true);
				result.Set(DKey.Bonus, role.ExportBonus());
			}
			result.Set("p1", isCorrect);
			result.Set("p2", correctIndex);
			// QuestionIndex advances only after scoring and the reply are built, so every step
			// above uses the question just answered.
			theme.QuestionIndex++;
			return result;
		}

		public static async ETTask<DData> CMD_VALENTINE_QUESTION_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ValentineQuestion>(args.QueryInt(DKey.ID));
			var err = CheckValentineQuestionBalance(self, role, theme);
			if (err != null) { return ResponseUtil.CommonError(err); }
			var result = new DData();
			if (theme.TryBalance(false))
			{
				result.Set(DKey.Finish, true);
				result.Set(DKey.Bonus, role.ExportBonus());
			}
			return result;
		}

		public static async ETTask<DData> CMD_VALENTINE_QUESTION_BUY_TIMES(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ValentineQuestion>(args.QueryInt(DKey.ID));
			var num = args.QueryInt(DKey.Num);
			var err = CheckValentineQuestionBuy(self, role, theme, num);
			if (err != null) { return ResponseUtil.CommonError(err); }
			var cfg = theme.GetConfig();
			// Each purchased attempt costs 50 diamonds: 3 attempts cost 150.
			var diamond = num * 50;
			role.UseDiamond(diamond, cfg.Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}

		#endregion

		#region ThemeWelcomeBack

		/// <summary>
		/// Grants the first welcome-back reward once, only while the main theme is in its startup
		/// state. The reply carries the bonus only in that case; every other case returns plain
		/// success.
		/// </summary>
		public static async ETTask<DData> CMD_WELCOMEBACK_FIRST_REWARD(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetThemeWelcomeBackMain();
			if (theme != null)
			{
				var welcomeBack = theme as ThemeWelcomeBack;
				if (welcomeBack.IsInStartupState())
				{
					var cfg = welcomeBack.GetCategory().GetFirst(0);
					if (!welcomeBack.IsBonused(cfg.Id))
					{
						role.GiveBonus(cfg.GetBonusInfos(), "回归活动");
						welcomeBack.SetBonused(cfg.Id, true);
						var bonus = role.ExportBonus();
						var result = new DData();
						result.Set(DKey.Bonus, bonus);
						return result;
					}
				}
			}
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_WELCOMEBACK_SIGN_REWARD(this ThemeComponent self, Role role, DData args)
		{
			var day = args.QueryInt(DKey.Day);
			var theme = role.GetTheme<ThemeWelcomeBackSign>(args.QueryInt(DKey.ID));
			if (theme == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// An empty result from CheckSignReward means the day may be claimed; any message leads
			// to Data_Error.
			if (string.IsNullOrEmpty(theme.CheckSignReward(day)))
			{
				var cfg = theme.GetConfig(day);
				if (cfg == null)
				{
					Log.Error($"不存在第{day}天的回归奖励配置！");
					return ResponseUtil.CommonError("Data_Error");
				}
				var bonus = cfg.GetBonusInfos();
				// The day is marked claimed before the bonus is granted.
				theme.SetBonused(cfg.Id, true);
				role.GiveBonus(bonus, "回归活动");
				return ResponseUtil.Success;
			}
			return ResponseUtil.CommonError("Data_Error");
		}

		public static async ETTask<DData> CMD_WELCOMEBACK_DAILY_REWARD(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<ThemeWelcomeBackDaily>(args.QueryInt(DKey.ID));
			if (theme == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}
			// Days since startup, inclusive: a gap of 172800 seconds from StartupTime to today's
			// start gives 2 + 1 = 3 days.
			var pastDay = (DateMgr.Game.GetDayStartTime() - theme.StartupTime) / DateConstant.DAY_SECOND + 1;
			var days = 0;
			for (int i = 1; i <= pastDay; i++)
			{
				// Only days with the login flag set that are not yet claimed count, and each is
				// marked claimed as it is counted.
				if (!theme.IsBonused(i) && ThemeWelcomeBackDaily.LogInFlag.Check(theme, i))
				{
					days++;
					theme.SetBonused(i, true);
				}
			}
			if (days > 0)
			{
				// The same one-day bonus is granted once per counted day; the reply does not
				// include the exported bonus.
				var bonus = theme.GetWelcomeBackDailyBonusOneDay();
				for (int i = 0; i < days; i++)
				{
					role.GiveBonus(bonus, "回归活动");
				}
			}
			return ResponseUtil.Success;
		}

		#endregion
	}
}
