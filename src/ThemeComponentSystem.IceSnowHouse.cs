/*
 * Handles two ice-snow house commands: one rerolls a diamond task slot, the other pays out the
 * diamonds the theme has stored.
 */
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		
		/// <summary>
		/// 限时抽卡-管理房间
		/// </summary>
		public static async ETTask<DData> CMD_ICESNOW_HOUSE_REFRESH(this ThemeComponent self, Role role, DData args)
		{
			int no = args.QueryInt("task");
			var theme = role.GetTheme<IceSnowHouse>(args.QueryInt("id"));
			string ret = CheckIceSnowHouseTaskRefresh(self, role, theme, no);
			if (ret != null) return ResponseUtil.CommonError(ret);

			// Picks a new task for slot no, writes both returned values into the diamond task
			// flags, then clears that slot's progress so the new task starts at zero.
			var result = theme.GetRandomTask(no);
			IceSnowHouse.DiamondTaskFlag.Set(theme, result.Item1, result.Item2);
			theme.ClearDiamondTaskProg(no);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_ICESNOW_HOUSE_BOX(this ThemeComponent self, Role role, DData args)
		{
			var theme = role.GetTheme<IceSnowHouse>(args.QueryInt("id"));
			string ret = CheckIceSnowHouseReceive(self, role, theme);
			if (ret != null) return ResponseUtil.CommonError(ret);

			role.GiveBonus((int)CurrencyType.Diamond, theme.Diamond, theme.GetConfig().Name);
			theme.ProgValue += 1;
			theme.Diamond = 0;
			return ResponseUtil.Success;
		}
	}
}
