/*
 * Mirrors the ice-snow draw flow for the spring outing theme. A VIP command pays out the
 * accumulated ProgValue, and the draw command checks its input and calls DoSpringOutingDraw. The
 * pool change stores a checked DrawPool that later draws read, and wish selection toggles reward
 * choices. The draw differs only in its extra item table, horn type and daily record id.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 许愿池-抽愿望券
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_VIP_REC(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<SpringOutingVip>(args.QueryInt("id"));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError("Activity_Over");
			
			if (theme.ProgValue <= 0)
				return ResponseUtil.CommonError("Theme_IceSnow_Vip_Empty");

			// Pays ProgValue copies of the first bonus of daily config (0,0), then clears
			// ProgValue, so a repeated call gets the empty error.
			var config = theme.GetConfig().GetCategory2<SpringOutingVipDailyConfigCategory>().GetConfig(0, 0);
			role.GiveBonus(config.GetFirstBonus().ClassId, theme.ProgValue, theme.GetConfig().Name);
			theme.ProgValue = 0;
			return ResponseUtil.Success;
		}
		
		/// <summary>
		/// 烟火大会
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_DRAW(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<SpringOutingDraw>(args.QueryInt("id"));
			int num = args.QueryInt("num");
			if (num <= 0) return ResponseUtil.CommonError("Data_Error");

			string ret = CheckSpringOutingDraw(self, role, theme, num);
			if (ret != null) return ResponseUtil.CommonError(ret);

			var result = DoSpringOutingDraw(self, role, theme, num, pool: theme.DrawPool);
			if (!result.Item2) return ResponseUtil.CommonError("Data_Error");
			return result.Item1;
		}

		/// <summary>
		/// Returns (null, false) before spending anything if the theme has no draw prop category;
		/// otherwise returns the bonus data with true.
		/// </summary>
		private static (DData, bool) DoSpringOutingDraw(this ThemeComponent self, Role role, SpringOutingDraw theme, int num, int pool = 0, int scoreValue = 1)
		{
			var info = theme.GetConfig();
			var drawConfig = info.GetCategory3<ThemeDrawPropConfigCategory>();
			if (drawConfig == null) return (null, false);

			role.CostItem(info.GetItem(), num, info.Name);
			var items = info.GetItems();
			// Extra items pair by index with SpringOutingDrawExtraItems up to the shorter length,
			// each scaled by num; zero entries grant nothing.
			for (int i = 0, j = Math.Min(items.Length, CommonConfig.SpringOutingDrawExtraItems.Length); i < j; i++)
			{
				if (CommonConfig.SpringOutingDrawExtraItems[i] > 0)
					role.GiveBonus(items[i], CommonConfig.SpringOutingDrawExtraItems[i] * num, info.Name);
			}

			var bonus = role.ExportBonus();

			theme.ProgValue += num;
			theme.ProgValue2 += num * scoreValue;
			theme.ProgValue3 += num;

			// A pool of 0 or below uses the theme ID.
			pool = pool > 0 ? pool : theme.ID;
			var configs = drawConfig.GetConfigs(pool);
			var weights = drawConfig.GetWeights(pool);
			for (int i = 0; i < num; i++)
			{
				theme.DrawCount++;
				int index = 0;
				// A draw that brings DrawCount to 200 skips the roll and gives configs[0]. Any
				// draw landing on index 0 restarts the counter, so configs[0] comes at least once
				// in every 200 draws counted from the last reset.
				if (theme.DrawCount < 200)
					index = RandomX.I.Select(weights);
				if (index == 0)
					theme.DrawCount = 0;
				var itemInfo = configs[index];
				role.GiveBonus(itemInfo.ItemId, itemInfo.Num, info.Name, reward: 1);

				if (itemInfo.IsBroadcast)
				{
					role.Player.Horn(HornType.SpringOutingDraw, role.Name, itemInfo.ItemId, itemInfo.Num);
				}

				// Each drawn item is recorded in the result under a freshly generated id, so
				// repeats of the same item stay separate entries.
				long bonusId = IdGenerater.GenerateId();
				bonus.Add(bonusId.UID(), RewardInfo.Create(bonusId, itemInfo.ItemId, itemInfo.Num).Export());
			}

			role.AddDailyRecord(1027, num);
			long rankDate = info.GetStepTime(theme);
			// With the default scoreValue of 1, the rank value equals ProgValue2.
			self.TryInsertRank(role, theme, theme.ProgValue2 * scoreValue, rankDate);
			return (bonus, true);
		}

		/// <summary>
		/// 烟火大会 切换卡池
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_DRAW_CHANGE(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<SpringOutingDraw>(args.QueryInt("id"));
			if (theme == null || theme.IsExpired())
				return ResponseUtil.CommonError("Activity_Over");

			int pool = args.QueryInt("pool");
			// Only pool ids present in the theme's configs are accepted.
			if (!theme.GetConfigs().ContainsKey(pool))
				return ResponseUtil.CommonError("Data_Error");
			theme.DrawPool = pool;

			return ResponseUtil.Success;
		}
		
		/// <summary>
		/// 许愿池 - 选愿望
		/// </summary>
		public static async ETTask<DData> CMD_SPRINGOUTING_WISH_SELECT(this ThemeComponent self, Role role, DData args)
		{
			int item = args.QueryInt("item");
			var theme = role.GetTheme<SpringOutingWish>(args.QueryInt("id"));
			if (theme == null) return ResponseUtil.CommonError("Activity_Over");
			var itemInfo = theme.GetCategory().Get(item);
			if (itemInfo == null) return ResponseUtil.CommonError("Data_Error");

			string ret = CheckSpringOutingWish(self, role, theme, item);
			if (ret != null) return ResponseUtil.CommonError(ret);

			// A selected item is turned off. An unselected one is turned on only for a
			// SpringOutingWishConfig without HasLock; other config types stay unselected.
			if (theme.CheckBonusSelect(item))
				theme.SetBonusSelect(item, false);
			else
			{
				switch (itemInfo)
				{
					case SpringOutingWishConfig info:
						if (!info.HasLock)
							theme.SetBonusSelect(item, true);
						break;
				}
			}

			return ResponseUtil.Success;
		}
	}
}
