using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        #region 远野之战结算
        public static async ETTask<DData> TohnoTowerSettlement(this Role role, DData args)
        {
            bool isWin = args.QueryBoolean("isWin", false);
            int id = args.QueryInt("id", 0);
            int no = args.QueryInt("no", 0);
            int b = args.QueryInt("B", 0);
            BattleType bt = BattleType.TohnoTower;
            // 活动
            ThemeTohnoTower theme = role.GetTheme<ThemeTohnoTower>(id);
            if (theme == null)
                return role.Player.CommonError(bt, "Activity_Over");
            ThemeConfig config = theme.GetConfig(no);
            if (config == null)
                return role.Player.CommonError(bt, "Data_Error");

            if (!theme.CheckTohnoTowerUnlock(no))
                return role.Player.CommonError(bt, "Activity_Locked");

            DData ext = null;
            if (args.QueryBoolean("isJump", false))
                ext = role.Player.GetBattleDb(bt);

            if (ext == null)
            {
                ext = await BattleHelper.QueryBattleAuto(bt, role.Player, args);
                if (ext != null && !ErrType.IsSuccess(ext))
                    return role.Player.CommonError(bt, ext);
            }

            if (ext == null || ext.QueryBoolean("iswin", false) == isWin)
            {
                role.Player.RemoveBattle(bt);
                // 是否胜利
                DData ret = new DData();
                if (isWin)
                {
                    theme.ProgValue2--;
                    // 是否获取奖励
                    int flag = theme.GetTohnoTowerFlagValue(no);
                    int t = flag.GetBitsCount(count: true);

                    int r = 0;
                    for (int k = 0; k < 3; k++)
                        r.SetBit(k, flag.CheckBit(k) | b.CheckBit(k));

                    int p = r.GetBitsCount(count: true);
                    if (t != 3)
                    {
                        List<BonusInfo> bonus = config.GetBonusInfos();
                        bool change = false;
                        for (int i = t; i < p; i++)
                        {
                            if (bonus.Count > i)
                            {
                                role.Player.GiveBonus(bonus[i].Type, bonus[i].ClassId, bonus[i].Amount, "远野之战");
                                change = true;
                            }
                        }
                        if (change)
                        {
                            DData BonusDd = role.Player.Role.ExportBonus();
                            ret.Set("bonus", BonusDd);
                            theme.SetTohnoTowerFlagValue(no, r);
                        }
                    }
                }

                ret.Set("isWin", isWin);
                return ret;
            }
            else
                return role.Player.CommonError(bt, "Battle_NotMatch");
        }
        #endregion

    }
}
