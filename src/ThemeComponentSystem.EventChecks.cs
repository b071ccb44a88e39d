/*
 * Validates activity requests. Each Check method returns null when the request may go ahead, or a
 * non-null string when it may not: either a text key such as "Activity_Over" or an empty string.
 * Every check except CheckCharge first rejects a null or expired theme. It then bounds-checks its
 * arguments, then checks counters on the theme, and usually ends with the role's cost check.
 * Checks stop at the first failing rule, so the order of the rules decides which key comes back. A
 * few helpers also live here: Awake loads the component, Construct builds a Theme from the
 * constructor map that Load fills, and GetDodgeUnitData maps a unit id to a stats array.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		public static string CheckThemeAssignSet(this ThemeComponent self, Role role, ThemeAssign theme, IList<int> items) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			if (items == null || items.Count == 0) {
				// An empty or null list passes only when theme.Normal already holds entries;
				// otherwise the check returns an empty string.
				return theme.Normal == null || theme.Normal.Length == 0 ? string.Empty : null;
			}

			var groupCfg = theme.GetGroupCategory();
			foreach (int no in items)
			{
				// For each number, the config check runs before the ownership check, so the first
				// bad number decides which result comes back.
				if (groupCfg.GetConfig(no) == null) {
					return "Data_Error";
				}
				// Number 100 is exempt from the ownership check but still needs a group config.
				if (no != 100 && !role.ShapeContainer.Contains(no)) {
					return string.Empty;
				}
			}

			return null;
		}

		public static string CheckThemeAssignThroneSet(this ThemeComponent self, Role role, ThemeAssign theme, IList<int> items) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			if (items == null || items.Count == 0) {
				// Same empty-list rule as the set check above, applied to theme.Thrones; every
				// listed number must also be in role.Thrones, with no exemption.
				return theme.Thrones == null || theme.Thrones.Length == 0 ? string.Empty : null;
			}

			var groupCfg = theme.GetGroupCategory();
			foreach (int no in items)
			{
				if (groupCfg.GetConfig(no) == null) {
					return "Data_Error";
				}
				if (!role.Thrones.Contains(no)) {
					return string.Empty;
				}
			}

			return null;
		}

		public static string CheckThemeAssignGet(this ThemeComponent self, Role role, ThemeAssign theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Balance(true) runs before ProgValue is read so the check sees the settled value, and
			// it runs even when the check then fails.
			theme.Balance(true);
			if (theme.ProgValue <= 0) {
				return "Activity_NoProduct";
			}

			return null;
		}

		public static string CheckMarketAssignGet(this ThemeComponent self, Role role, MarketDisplay theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Same settle-then-read order as the assign check above.
			theme.Balance(true);
			if (theme.ProgValue <= 0) {
				return "Activity_NoProduct";
			}

			return null;
		}

		public static string CheckYummyAssignGet(this ThemeComponent self, Role role, YummyDisplay theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Same settle-then-read order as the assign check above.
			theme.Balance(true);
			if (theme.ProgValue <= 0) {
				return "Activity_NoProduct";
			}

			return null;
		}

		public static string CheckCarnivalDraw(this ThemeComponent self, Role role, Theme theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			// The result of CheckCostX, for num units of the config's item, is returned as it
			// stands.
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckCarnivalCardStart(this ThemeComponent self, Role role, CarnivalCard theme, int level) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// Only the next level may start: with GetNextLevel() at 2, a request for level 3
			// returns "Activity_Locked".
			if (theme.GetNextLevel() != level) {
				return "Activity_Locked";
			}

			// Only level 3 also checks the join deadline and the join count.
			if (level == 3) {
				if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
					return "Activity_OutTime";
				}
				if (theme.JoinTimes >= theme.GetMaxTimes()) {
					return "Activity_NoTimes";
				}
			}

			return null;
		}

		public static string CheckCarnivalCardVerify(this ThemeComponent self, Role role, CarnivalCard theme, int lhs, int rhs) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// The upper bound is read from CarnivalCardLevelNum at the theme's Level, and both
			// indexes must lie within 0..bound inclusive.
			var ceilIndex = CommonConfig.CarnivalCardLevelNum[theme.Level];
			if (lhs < 0 || lhs > ceilIndex || rhs < 0 || rhs > ceilIndex) {
				return string.Empty;
			}
			// Two equal nonzero indexes are rejected, while 0 and 0 pass this clause. A finished
			// card on either side also rejects the request.
			if ((lhs != 0 && lhs == rhs) || theme.IsCardFinish(lhs) || theme.IsCardFinish(rhs)) {
				return string.Empty;
			}

			return null;
		}

		public static string CheckCarnivalCardBalance(this ThemeComponent self, Role role, CarnivalCard theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// A theme that is already balanced returns an empty string.
			return theme.IsBalanced() ? string.Empty : null;
		}

		public static string CheckCarnivalCardBuy(this ThemeComponent self, Role role, CarnivalCard theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// Purchases are capped at 10 in total: with BuyTimes 7, times 4 exceeds the 3 left.
			// Each purchase costs 50 diamonds, and because times is at most 10 here, the product
			// cannot overflow.
			if (times > 10 - theme.BuyTimes) {
				return string.Empty;
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckCarnivalDungeonStart(this ThemeComponent self, Role role, CarnivalDungeon theme, int level) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// The level doubles as the chapter key, so an unknown level returns an empty string
			// before any progress check.
			ThemeChapterConfig chapter = theme.GetConfig().GetCategory2<ThemeChapterConfigCategory>().GetConfig(level);
			if (chapter == null) {
				return string.Empty;
			}
			// With ProgValue2 at 3, level 4 is locked, level 3 always passes, and level 2 passes
			// only if the chapter's Repeat flag is set.
			if (theme.ProgValue2 < level) {
				return "Activity_Locked";
			}

			if (theme.ProgValue2 > level && !chapter.Repeat) {
				return "Activity_NoRepeatChapter";
			}
			return null;
		}

		public static string CheckHalloweenDraw(this ThemeComponent self, Role role, HalloweenDraw theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckBossRelayBuy(this ThemeComponent self, Role role, BossRelayBattle theme, int times = 1) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (times <= 0) {
				return string.Empty;
			}
			// The default is one purchase, capped at 3 in total at 200 diamonds each: with
			// BuyTimes 2, times 2 is rejected while times 1 costs 200.
			if (times > 3 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			var cost = times * 200;
			if (!role.CheckDiamond(cost)) {
				return "NotEnough_Diamond";
			}
			return null;
		}

		public static string CheckBossRelayBattle(this ThemeComponent self, Role role, BossRelayBattle theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (theme.JoinTimes >= theme.GetMaxTimes()) {
				return "Activity_NoTimes";
			}
			return null;
		}

		public static string CheckLuckyCodeExchange(this ThemeComponent self, Role role, ThemeLuckyCode theme, int index) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Bad or already claimed indexes return an empty string before the CanJoin limit and
			// the finish state are checked.
			if (theme.IsTaskBonused(index)) {
				return string.Empty;
			}
			if (theme.GetTaskConfig(index) == null) {
				return string.Empty;
			}
			if (!theme.CanJoin()) {
				return "Theme_LuckyCode_Limit";
			}
			if (!theme.IsTaskFinish(index)) {
				return "Activity_NotFinish";
			}

			return null;
		}

		public static string CheckIceSnowWish(this ThemeComponent self, Role role, IceSnowWish theme, int id) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// The charge lock is checked before the config's own lock.
			if (theme.CheckBonusLock(id)) {
				return "Theme_IceSnow_ChargeUnlock";
			}

			var isLock = false;
			var cfg = theme.GetCategory().Get(id);
			// Only these three config types carry HasLock; any other type, or no config at all,
			// leaves isLock false and passes.
			switch (cfg)
			{
				case IceSnowWishConfig iceCfg:
					isLock = iceCfg.HasLock;
					break;
				case HalloweenWishConfig halloweenCfg:
					isLock = halloweenCfg.HasLock;
					break;
				case SpringOutingWishConfig springCfg:
					isLock = springCfg.HasLock;
					break;
			}
			if (isLock) {
				return "Theme_IceSnow_CantCancel";
			}

			// An id that is not yet selected needs a free slot: with 3 slots and 3 selected it is
			// rejected, while an id that is already selected skips the count check.
			if (!theme.CheckBonusSelect(id) && theme.GetSelectBonusCount() <= theme.GetSelectedCount()) {
				return "Theme_IceSnow_NoSelectCount";
			}

			return null;
		}

		public static float[] GetDodgeUnitData(this ThemeComponent self, int unitId) {
			// The first match in DodgeBallHero wins. Indexes 0 to 2 map to the three stats arrays;
			// a match at a later index, or no match, returns null.
			for (int index = 0; index < CommonConfig.DodgeBallHero.Length; index++) {
				if (CommonConfig.DodgeBallHero[index] == unitId)
				{
					if (index == 0)
					{
						return CommonConfig.DodgeBallHero1;
					}
					else if (index == 1)
					{
						return CommonConfig.DodgeBallHero2;
					}
					else if (index == 2)
					{
						return CommonConfig.DodgeBallHero3;
					}
				}
			}
			return null;
		}

		public static string CheckDodgeBallBuy(this ThemeComponent self, Role role, DodgeBall theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// Same pattern as the other purchase checks: at most 10 in total at 50 diamonds each,
			// but an excess here returns "Activity_NoBuyTimes".
			if (times > 10 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckDodgeBallStart(this ThemeComponent self, Role role, DodgeBall theme, int no) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			// no is an index into DodgeBallHero, so it is valid from 0 to Length - 1.
			if (no < 0 || no >= CommonConfig.DodgeBallHero.Length) {
				return "Theme_IceSnow_Game_Select";
			}
			if (theme.JoinTimes >= theme.GetMaxTimes()) {
				return "Activity_NoTimes";
			}

			return null;
		}

		public static string CheckIceSnowDraw(this ThemeComponent self, Role role, Theme theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}


		public static string CheckIceSnowHouseTaskRefresh(this ThemeComponent self, Role role, Theme theme, int taskId) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// A task that is either finished or already rewarded is rejected.
			if (theme.IsTaskFinish(taskId)) {
				return "Task_Finished";
			}

			if (theme.IsBonused(taskId)) {
				return "Activity_Bonused";
			}

			return null;
		}


		public static string CheckIceSnowHouseReceive(this ThemeComponent self, Role role, IceSnowHouse theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// With ProgValue at or below zero, a Diamond of 20000 or more still passes. For
			// example, ProgValue 0 with Diamond 15000 is locked, and ProgValue 1 with Diamond 0
			// returns "Theme_IceSnow_House_Empty".
			if (theme.ProgValue <= 0 && theme.Diamond < 20000) {
				return "Theme_IceSnow_House_Lock";
			}
			if (theme.Diamond <= 0) {
				return "Theme_IceSnow_House_Empty";
			}

			return null;
		}

		public static string CheckSpringOutingDraw(this ThemeComponent self, Role role, Theme theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckSpringOutingWish(this ThemeComponent self, Role role, SpringOutingWish theme, int id) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			if (theme.CheckBonusLock(id)) {
				return "Theme_IceSnow_ChargeUnlock";
			}
			// Unlike CheckIceSnowWish, this check requires a SpringOutingWishConfig and returns
			// "Data_Error" for any other config or a missing one.
			var cfg = theme.GetCategory().Get(id) as SpringOutingWishConfig;
			if (cfg == null) return "Data_Error";
			if (cfg.HasLock) {
				return "Theme_IceSnow_CantCancel";
			}

			if (!theme.CheckBonusSelect(id) && theme.GetSelectBonusCount() <= theme.GetSelectedCount()) {
				return "Theme_IceSnow_NoSelectCount";
			}

			return null;
		}

		public static string CheckMarketDraw(this ThemeComponent self, Role role, MarketDraw theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// The stored DrawToken must be positive and listed among the config's items, and the
			// cost is then num of that token.
			if (theme.DrawToken <= 0) {
				return "Theme_MarketDraw_Empty";
			}
			if (num <= 0) {
				return string.Empty;
			}

			if (!ListHelper.Contains(theme.GetConfig().GetItems(), theme.DrawToken)) {
				return "Data_Error";
			}

			return role.CheckCostX(theme.DrawToken, num);
		}

		public static string CheckMarketChange(this ThemeComponent self, Role role, MarketDraw theme, int item) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Only checks that the role can pay one of the given item; the item is not matched
			// against the config.
			return role.CheckCostX(item, 1);
		}

		public static string CheckMarketExchange(this ThemeComponent self, Role role, MarketDraw theme, int no, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			var config = theme.GetCategory().GetConfig(no, 0);
			if (config == null || num <= 0) return "Data_Error";

			// Each entry has a cap of Cond: with 3 exchanges already made, num 2 and Cond 4, the
			// total of 5 is over the cap. The diamond cost is num times the config's "Diamond"
			// value.
			if (theme.GetExchangeTimes(no) + num > config.Cond) {
				return "Theme_MarketDraw_CountLimit";
			}

			return role.CheckCostX(CostType.Diamond, num * config.QueryInt("Diamond"));
		}

		public static string CheckRallyPuzzle(this ThemeComponent self, Role role, Theme theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			var totalBonus = 25;
			// 25 is passed to TotalBonused and is also the threshold, and each attempt then costs
			// 100 of the config's item.
			if (theme.TotalBonused(totalBonus) >= totalBonus) {
				return "Activity_AllBonused";
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), 100);
		}

		public static string CheckRallyDrawFavor(this ThemeComponent self, Role role, Theme theme, int target) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Only requires that a shape config exists for this theme's ID and the target.
			var config = RallyShapeConfigCategory.Instance.GetConfig(theme.ID, target);
			if (config == null) {
				return "Rally_Draw_Empty";
			}

			return null;
		}

		public static string CheckRallyDraw(this ThemeComponent self, Role role, Theme theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			// ProgValue3 must be positive before the item cost is checked.
			if (theme.ProgValue3 <= 0) {
				return "Rally_Draw_Empty";
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckRallyRushBet(this ThemeComponent self, Role role, RallyRush theme, ChainTimer timer, int round, int no) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Rounds run from 1 to 30 and positions from 1 to 8.
			if (round <= 0 || round > 30) {
				return "Rally_Rush_Timeout";
			}
			if (no <= 0 || no > 8) {
				return string.Empty;
			}
			// A round whose state the timer has already reached no longer takes bets.
			if (timer.IsGreaterOrEqual(RallyRushState.GetRoundState(round))) {
				return string.Empty;
			}

			// Repeating the same bet passes, a different earlier bet blocks the new one, and a
			// first bet needs a bet coin.
			var choice = theme.GetBetting(round);
			if (choice == no) {
				// bet repeatedly, do nothing
				return null;
			}
			if (choice > 0) {
				// has bet at other positions
				return "Rally_Rush_Bet_Limit";
			}
			if (!theme.HasBetCoin()) {
				return "Rally_Rush_Coin_NotEnough";
			}

			return null;
		}

		public static string CheckRallyRushEasy(this ThemeComponent self, Role role, RallyRush theme, ChainTimer timer, int[] votes) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// Exactly four vote slots are required.
			if (votes == null || votes.Length != 4) {
				return string.Empty;
			}
			var easyBet = new FragmentArray32(votes, 4);
			var count = easyBet.GetNonZeroCount();
			// The number of nonzero votes may not exceed the daily free times plus the bet coins:
			// DailyTimes 1 and 2 coins allow up to 3.
			var totalFree = theme.DailyTimes + theme.GetTotalBetCoin();
			if (count > totalFree) {
				return "Rally_Rush_Coin_NotEnough";
			}

			var taken = RallyRushState.GetRound(timer.State);
			if (taken >= Theme_RallyRush.Rounds) {
				return "Rally_Rush_AllDone";
			}

			var betCount = 0;
			// Rounds already taken must match the stored bets exactly. After those rounds the loop
			// stops once betCount reaches count, so with count 0 it stops at the first round not
			// yet taken.
			for (int round = 1; round <= Theme_RallyRush.Rounds; round++)
			{
				var choice = easyBet.Get(round);
				if (choice < 0 || choice > 8) {
					return string.Empty;
				}

				if (choice > 0)
				{
					betCount++;
				}

				if (round <= taken)
				{
					// verify correctness
					if (theme.GetBetting(round) != choice)
					{
						return "Rally_Rush_Expired";
					}
				}
				else if (betCount >= count)
				{
					break;
				}
			}
			return null;
		}

		public static string CheckValentineDraw(this ThemeComponent self, Role role, Theme theme, int num) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (num <= 0) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), num);
		}

		public static string CheckValentineQuestionStart(this ThemeComponent self, Role role, ValentineQuestion theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			var endTime = theme.GetConfig().GetStepEndTime(theme);
			// The step's end must be more than 1800 ahead of now: with an end of 10000, now 8000
			// leaves 200 and passes, while now 8300 leaves -100 and fails.
			var left = endTime - DateMgr.Game.Now - 1800L;
			if (left <= 0) {
				return "Activity_OutTime";
			}
			if (theme.JoinTimes >= theme.GetMaxTimes()) {
				return "Activity_NoTimes";
			}

			return null;
		}

		public static string CheckValentineQuestionVerify(this ThemeComponent self, Role role, ValentineQuestion theme, int index) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// A question that is already finished returns an empty string.
			if (theme.IsQuestionFinish(index)) {
				return string.Empty;
			}

			return null;
		}

		public static string CheckValentineQuestionBalance(this ThemeComponent self, Role role, ValentineQuestion theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}

			// A theme that is already balanced returns an empty string.
			return theme.IsBalanced ? string.Empty : null;
		}

		public static string CheckValentineQuestionBuy(this ThemeComponent self, Role role, ValentineQuestion theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// Same cap and price as the other purchase checks, but an excess here returns an empty
			// string.
			if (times > 10 - theme.BuyTimes) {
				return string.Empty;
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckYummyDraw(this ThemeComponent self, Role role, Theme theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// Non-positive counts return "NotEnough_Item", so the empty-string branch below is
			// reached only for counts above 10.
			if (times <= 0) {
				return "NotEnough_Item";
			}
			if (times < 1 || times > 10) {
				return string.Empty;
			}

			var config = theme.GetConfig();
			return role.CheckCostX(config.GetItem(), times);
		}

		public static string CheckYummyFlappyBuy(this ThemeComponent self, Role role, YummyFlappy theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// At most 10 purchases in total at 50 diamonds each.
			if (times > 10 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckYummyFlappyStart(this ThemeComponent self, Role role, YummyFlappy theme) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}

			return theme.JoinTimes >= theme.GetMaxTimes() ? "Activity_NoTimes" : null;
		}

		public static string CheckYummySynthesisBuy(this ThemeComponent self, Role role, YummySynthesis theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// At most 10 purchases in total at 50 diamonds each.
			if (times > 10 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckYummySynthesisStart(this ThemeComponent self, Role role, YummySynthesis theme, int level) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			// A passed join deadline returns "Activity_Over" here rather than "Activity_OutTime".
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_Over";
			}
			// Level 2 needs Step 2 and level 3 needs Step 4: with Step 3, level 3 needs 4 and
			// returns "Activity_OutTime". Other levels skip this rule.
			if (level == 2 || level == 3) {
				var needStep = (level - 1) * 2;
				if (theme.Step < needStep) {
					return "Activity_OutTime";
				}
			}

			return theme.JoinTimes >= theme.GetMaxTimes() ? "Activity_NoTimes" : null;
		}

		public static string CheckBubbleDragonBuy(this ThemeComponent self, Role role, BubbleDragon theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// At most 10 purchases in total at 50 diamonds each.
			if (times > 10 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckBubbleDragonStart(this ThemeComponent self, Role role, BubbleDragon theme, int level) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_Over";
			}
			// Same step rule as CheckYummySynthesisStart: level 2 needs Step 2 and level 3 needs
			// Step 4.
			if (level == 2 || level == 3) {
				var needStep = (level - 1) * 2;
				if (theme.Step < needStep) {
					return "Activity_OutTime";
				}
			}
			return theme.JoinTimes >= theme.GetMaxTimes() ? "Activity_NoTimes" : null;
		}

		public static string CheckJumpMapGameBuy(this ThemeComponent self, Role role, ThemeJumpMapGame theme, int times) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_OutTime";
			}
			if (times <= 0) {
				return string.Empty;
			}

			// At most 10 purchases in total at 50 diamonds each.
			if (times > 10 - theme.BuyTimes) {
				return "Activity_NoBuyTimes";
			}

			int diamond = times * 50;
			if (!role.CheckDiamond(diamond)) {
				return "NotEnough_Diamond";
			}

			return null;
		}

		public static string CheckJumpMapGameStart(this ThemeComponent self, Role role, ThemeJumpMapGame theme, int level) {
			if (theme == null || theme.IsExpired()) {
				return "Activity_Over";
			}
			if (DateMgr.Game.Now >= theme.GetJoinLimitTime()) {
				return "Activity_Over";
			}
			// Same step rule as CheckYummySynthesisStart: level 2 needs Step 2 and level 3 needs
			// Step 4.
			if (level == 2 || level == 3) {
				var needStep = (level - 1) * 2;
				if (theme.Step < needStep) {
					return "Activity_OutTime";
				}
			}
			return theme.JoinTimes >= theme.GetMaxTimes() ? "Activity_NoTimes" : null;
		}

		public static void Awake(this ThemeComponent self) {
			// Running Load here fills Constructors before any call to Construct.
			self.Load(false);
		}

		public static Theme Construct(this ThemeComponent self, ThemeContainer container, string index, DData entityDB) {
			// The index must parse as an int, or int.Parse throws. An index with no config falls
			// back to the type name "ThemeCommon", which must also be in Constructors.
			var themeType = ThemesConfigCategory.Instance.Get(int.Parse(index))?.GetEntityType() ?? "ThemeCommon";
			if (!self.Constructors.TryGetValue(themeType, out ConstructorInfo info)) {
				Log.Error($"Can't find the Theme type of {themeType}");
				return null;
			}
			// The arguments follow the (ThemeContainer, string, DData) signature that Load
			// requires.
			return info.Invoke(new object[] { container, index, entityDB }) as Theme;
		}

		public static string CheckCharge(this ThemeComponent self, Role role, int themeId, int no, string giftType = null, string product = null) {
			var theme = role.GetTheme(themeId);
			// Unlike the other checks, this one requires an opening theme and reports a failure as
			// "Activity_Expired".
			if (theme == null || !theme.IsOpening()) {
				return "Activity_Expired";
			}
			if (!(theme is IShopPurchasable)) {
				// should not purchase
				return string.Empty;
			}
			// When no is 0 and the theme can upgrade, only theme-level rules apply: a given
			// product must equal the config's ChargeItem, and the IsVip and IsBuyVip states reject
			// the request.
			if (no == 0 && theme.CanUpgrade())
			{
				if (product != null && ThemesConfigCategory.Instance.Get(themeId).ChargeItem != product) {
					return string.Empty;
				}

				if (theme.IsVip) {
					return theme.GetRepeatChargeError();
				}
				if (theme.IsBuyVip) {
					return "Activity_RepeatMail";
				}

				if (theme is ThemeDailyGift) {
					// When the first entry is free, the scan starts at index 1 and skips it. Any
					// sold-out entry after that blocks the purchase.
					var index = theme.GetFirstConfig().IsFree() ? 1 : 0;
					var values = theme.GetCategory().GetValues();
					for (int i = index; i < values.Length; i++)
					{
						if (theme.IsSellout(values[i].No)) {
							return "Activity_SalesSingle";
						}
					}
				}
				else if (theme is ThemeBlindBox) {
					// The purchase is refused once ProgValue reaches the category's highest No for
					// key 0.
					if (theme.ProgValue >= theme.GetCategory().GetMaxNo(0))
					{
						return "Activity_LackDrawTimes";
					}
				}

				return null;
			}

			if (theme.IsBuyVip) {
				return "Activity_RepeatMail";
			}

			var cfg = theme as ThemeCustomGift;
			var backTheme = theme as ThemeWelcomeBackBase;
			// A custom gift needs its custom choice filled for this entry, and a welcome-back
			// theme must be in its startup state.
			if (cfg != null && !cfg.CheckFillCustom(no))
			{
				return "GiftPack_LackCustom";
			}
			if (backTheme != null && !backTheme.IsInStartupState()) {
				return "Activity_Expired";
			}

			// Product rules apply only when a product is given. The entry must be unlocked first,
			// then the product must match Product, or match Product2 while the entry is in sale.
			if (product != null)
			{
				// verify product
				var config = theme.GetConfig(no)	;
				if (!config.IsUnlock(role, theme)) {
					// lock
					return string.Empty;
				}
				if (config.Product != product) {
					// two product options
					if (config.Product2 != product) {
						return string.Empty;
					}

					if (!config.IsInSale()) {
						return "Activity_Expired";
					}
				}
			}

			// The sold-out check runs last, after every other rule has passed.
			if (theme.IsSelloutWithBonus(no)) {
				return "Activity_Sellout";
			}

			return null;
		}
	}
}
