/*
 * Runs the limited-time market. Draws spend the currently chosen token through the shared DoDraw,
 * exchanges buy configured bonuses with diamonds, and a star-draw variant reuses DoDraw with its
 * own extra items. The chosen token lives in theme.DrawToken. The change command sets it directly,
 * and FillDrawToken switches it after draws and exchanges once the role holds none of it.
 */
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 限时市场抽奖
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt("id"));
			int num = args.QueryInt("num");
			if (num <= 0) return ResponseUtil.CommonError("Data_Error");

			string ret = CheckMarketDraw(self, role, theme, num);
			if (ret != null) return ResponseUtil.CommonError(ret);

			int[] items = theme.GetConfig().GetItems();
			int score = 0;
			var info = theme.GetConfig(theme.DrawToken);
			var nextBonus = info.GetBonusInfos();
			// Theme 204 takes its score from the second bonus entry of the token's config, or 0 if
			// there are fewer than two entries. Other themes look the score up in MarketDrawScore
			// by the token's position in the item list.
			if (theme.GetConfig().ThemeId == 204)
			{
				score = nextBonus.Count > 1 ? nextBonus[1].Amount : 0;
			}
			else
			{
				score = CommonConfig.MarketDrawScore[GetIndex(items, theme.DrawToken)];
			}
			bool draw = await self.DoDraw(role, theme, num, CommonConfig.MarketDrawExtraItems, theme.DrawToken, score);
			if (!draw) return ResponseUtil.CommonError("Data_Error");

			// Bonus entries from index 1 onward are granted num times each; entry 0 is not granted
			// here.
			for (int i = 1, j = nextBonus.Count; i < j; i++)
			{
				role.GiveBonus(nextBonus[i].ClassId, nextBonus[i].Amount * num, theme.GetConfig().Name);
			}

			// With at most one bonus entry, the score is paid as the last configured item instead.
			// For example, score 10 and num 5 add 50.
			if (nextBonus.Count <= 1)
			{
				var drawItems = theme.GetConfig().GetItems();
				role.AddReward(drawItems[^1], score * num);
			}

			role.AddThemeProg(103, num); // 限时市场抽卡
			self.FillDrawToken(role, theme);
			return role.ExportBonus();
		}
		
		/// <summary>
		/// Returns the first index of drawToken in items, or 0 if it is absent, so an unknown token
		/// uses the first score entry.
		/// </summary>
		private static int GetIndex(int[] items, int drawToken)
		{
			for (int i = 0, j = items.Length; i < j; i++)
			{
				if (drawToken == items[i])
					return i;
			}

			return 0;
		}

		private static void FillDrawToken(this ThemeComponent self, Role role, MarketDraw theme)
		{
			if (role.GetItemNum(theme.DrawToken) <= 0)
			{
				int[] items = theme.GetConfig().GetItems();
				// Tries the first four configured items in order and takes the first one the role
				// can pay for. If none qualifies, the token stays as it was. The item list needs
				// at least four entries.
				for (int i = 0; i < 4; i++)
				{
					if (role.CheckCost(items[i]))
					{
						theme.DrawToken = items[i];
						break;
					}
				}
			}
		}

		/// <summary>
		/// 限时市场更换道具
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_CHANGETOKEN(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt("id"));
			int item = args.QueryInt("item");
			string ret = CheckMarketChange(self, role, theme, item);
			if (ret != null) return ResponseUtil.CommonError(ret);
			theme.DrawToken = item;
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 限时市场兑换
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_EXCHANGE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketDraw>(args.QueryInt("id"));
			int no = args.QueryInt("no");
			int num = args.QueryInt("num");
			string ret = CheckMarketExchange(self, role, theme, no, num);
			if (ret != null) return ResponseUtil.CommonError(ret);

			var info = theme.GetCategory().GetConfig(no, 0);
			// Cost and reward both scale with num: Diamond times num is spent, the first bonus
			// amount times num is granted, and this entry's exchange count grows by num.
			role.UseDiamond(info.QueryInt("Diamond") * num, theme.GetConfig().Name);
			var bonus = info.GetFirstBonus();
			role.GiveBonus(bonus.ClassId, bonus.Amount * num, theme.GetConfig().Name);
			theme.AddExchangeTimes(no, num);
			// A token received from the exchange can become the active token here if the current
			// one has run out.
			self.FillDrawToken(role, theme);
			return await ResponseUtil.SuccessTask();
		}

		/// <summary>
		/// 星光摩天轮-抽卡
		/// </summary>
		public static async ETTask<DData> CMD_MARKET_STARDRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<MarketStarDraw>(args.QueryInt("id"));
			int num = args.QueryInt("num");
			if (num <= 0) return ResponseUtil.CommonError("Data_Error");

			// The star draw is checked by CheckCarnivalDraw and draws without a token or score
			// argument.
			string ret = CheckCarnivalDraw(self, role, theme, num);
			if (ret != null) return ResponseUtil.CommonError(ret);

			var draw = await self.DoDraw(role, theme, num, CommonConfig.MarketStarDrawExtraItems);
			if (!draw) return ResponseUtil.CommonError("Data_Error");
			return role.ExportBonus();
		}
	}
}
