/*
 * Handles wish selection and the dodgeball minigame. Starting a game stores a fresh seed and the
 * chosen unit on the theme. Settlement must echo that seed, clears it, and compares the client's
 * invincibility time, damage and score claims with limits from CommonConfig and the unit data
 * before adding scores and ranking. Buying adds play times for diamonds.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 祝愿选择
		/// </summary>
		public static async ETTask<DData> CMD_ICESNOW_WISH_SELECT(this ThemeComponent self, Role role, DData args)
		{
			int item = args.QueryInt("item");
			var theme = role.GetTheme<IceSnowWish>(args.QueryInt("id"));
			if (theme == null) return ResponseUtil.CommonError("Activity_Over");
			var itemInfo = theme.GetCategory().Get(item);
			if (itemInfo == null) return ResponseUtil.CommonError("Data_Error");

			string ret = CheckIceSnowWish(self, role, theme, item);
			if (ret != null) return ResponseUtil.CommonError(ret);

			// Selecting an item that is already selected turns it off; any other valid item ends
			// up selected.
			if (theme.CheckBonusSelect(item))
				theme.SetBonusSelect(item, false);
			else
			{
				switch (itemInfo)
				{
					case IceSnowWishConfig info:
						if (!info.HasLock)
							theme.SetBonusSelect(item, true);
						break;
					case HalloweenWishConfig info:
						if (!info.HasLock)
							theme.SetBonusSelect(item, true);
						break;
				}

				theme.SetBonusSelect(item, true);
			}

			return ResponseUtil.Success;
		}

		/// <summary>
		/// 躲手球 开始游戏
		/// </summary>
		public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_START(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<DodgeBall>(args.QueryInt("id"));
			int unitNo = args.QueryInt("no");
			string ret = CheckDodgeBallStart(self, role, theme, unitNo);
			if (ret != null) return ResponseUtil.CommonError(ret);

			// Before the tutorial is finished, TotalTimes stays at 0, so the matching settlement
			// returns success without recording a score.
			if (role.Profile.GetTutorialFinish("DodgeBall"))
			{
				theme.JoinTimes++;
				theme.TotalTimes++;
			}
			else
			{
				theme.TotalTimes = 0;
			}
			// The new seed replaces any earlier one, so only the latest started game can be
			// settled.
			theme.Seed = IdGenerater.GenerateId();
			theme.UnitNo = unitNo;

			return ResponseUtil.Success;
		}

		/// <summary>
		/// 躲手球 结算
		/// </summary>
		public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<DodgeBall>(args.QueryInt("id"));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError("Activity_Over");

			long seed = args.QueryLong("seed");
			if (seed <= 0 || seed != theme.Seed)
				return ResponseUtil.CommonError("Data_Error");

			// A UnitNo past the end of the hero table falls back to hero 0.
			int trueNo = CommonConfig.DodgeBallHero.Length > theme.UnitNo ? theme.UnitNo : 0;
			int heroId = CommonConfig.DodgeBallHero[trueNo];
			var heroUnitData = self.GetDodgeUnitData(heroId);
			if (heroUnitData == null) return ResponseUtil.CommonError("Data_Error");
			
			// The seed is cleared before any score is added, so each started game can be settled
			// at most once.
			theme.Seed = 0;
			if (theme.TotalTimes <= 0) return ResponseUtil.Success;

			var stdData = CommonConfig.DodgeBallStdData;
			int score = args.QueryInt("score");
			
			// Allowed hits: for example, stdData[0] of 3 and a unit value of 1.5 give 4.5,
			// truncated to 4. A VIP of theme type 117 gets 5, and invincible time may then reach 7
			// seconds.
			float totalTimes = stdData[0] * heroUnitData[0];
			int totalDamage = (int)totalTimes;
			var super = role.GetThemeByType(117);
			if (super?.IsVip == true) totalDamage += 1; // VIP 可以额外抵消一次伤害
			
			float totalInvincible = args.QueryFloat("totalInvincible");
			if (totalInvincible > totalDamage * 1f + 2f) // 冗余 2 秒
			{
				role.LogError($"DodgeBall 总无敌时间太长，疑似作弊: {totalInvincible} 秒 积分: {score}");
				return ResponseUtil.CommonError("Data_Error");
			}
			
			int[] nums = args.QueryIntArray("nums");
			int gainScore = 0;
			int subDamage = 0;
			// nums holds (kind, count) pairs. Kind 1 adds damage taken, kinds 2 and 3 add score
			// from the gift tables, and other kinds are ignored. An unpaired last element is
			// skipped.
			for (int i = 0; i < nums.Length; i += 2)
			{
				if (i == nums.Length - 1) break;
				int idx = nums[i];
				int num = nums[i + 1];
				switch (idx)
				{
					case 1:
						subDamage += num;
						break;
					case 2:
						gainScore += (int)CommonConfig.DodgeBallGift1[0] * num;
						break;
					case 3:
						gainScore += (int)CommonConfig.DodgeBallGift2[0] * num;
						break;
				}
			}

			// The reported score may not exceed what the gifts account for, and damage taken may
			// not exceed the allowance.
			if (gainScore < score || subDamage > totalDamage)
			{
				role.LogError($"DodgeBall 疑似作弊: 积分: {score}|{gainScore}  实际扣除血量: {subDamage}");
				return ResponseUtil.CommonError("Data_Error");
			}

			theme.DailyScore += score;
			theme.TotalScore += score;
			if (score > theme.MaxScore)
				theme.MaxScore = score;

			float time = args.QueryFloat("time");
			// Score comes first and a shorter time breaks ties. Score 120 at 35.2 seconds gives
			// 1,200,000 + 9999 - 352 = 1,209,647. A time of 999.9 seconds or more adds nothing.
			long rankScore = score * 10000 + (9999 - Math.Min(9999, (int)(time * 10f)));
			if (rankScore > theme.MaxRankScore)
			{
				theme.MaxRankScore = rankScore;
				self.TryInsertRank(role, theme, rankScore);
			}
			
			role.AddThemeProg(82);
			return ResponseUtil.Success;
		}


		/// <summary>
		/// 躲手球 购买次数
		/// </summary>
		public static async ETTask<DData> CMD_ICESNOW_DODGEBALL_BUY(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<DodgeBall>(args.QueryInt("id"));
			int num = args.QueryInt("num");
			string ret = CheckDodgeBallBuy(self, role, theme, num);
			if (ret != null) return ResponseUtil.CommonError(ret);

			var info = theme.GetConfig();
			// Each bought play costs 50 diamonds.
			int cost = num * 50;
			role.UseDiamond(cost, info.Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}
	}
}
