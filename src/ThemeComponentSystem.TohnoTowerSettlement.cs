/*
 * Settles one stage battle of a tower activity: it validates the theme, stage config and unlock
 * state, takes a battle result from the stored record when skipping or from an automatic battle
 * query otherwise, and compares its win flag with the client's. On a match it clears the stored
 * battle and, on a win, merges the client's star bits into the stage flag and pays one bonus per
 * newly earned star. The reply carries the win flag and, when anything was paid, the exported
 * bonus.
 */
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
            int starBits = args.QueryInt("B", 0);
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

            DData battleResult = null;
            // When skipping, the stored battle record is used; if none is stored, control falls
            // through to the automatic query.
            if (args.QueryBoolean("isJump", false))
                battleResult = role.Player.GetBattleDb(bt);

            if (battleResult == null)
            {
                battleResult = await BattleHelper.QueryBattleAuto(bt, role.Player, args);
                if (battleResult != null && !ErrType.IsSuccess(battleResult))
                    return role.Player.CommonError(bt, battleResult);
            }

            // Settlement continues when no result was obtained or when the result's iswin equals
            // the client's isWin; otherwise Battle_NotMatch is returned.
            if (battleResult == null || battleResult.QueryBoolean("iswin", false) == isWin)
            {
                role.Player.RemoveBattle(bt);
                // 是否胜利
                DData ret = new DData();
                if (isWin)
                {
                    // ProgValue2 drops by one on every win, whether or not a bonus is paid.
                    theme.ProgValue2--;
                    // 是否获取奖励
                    int flag = theme.GetTohnoTowerFlagValue(no);
                    int oldStars = flag.GetBitsCount(count: true);

                    int newFlag = 0;
                    // Only the low three bits are merged by OR-ing stored and submitted stars;
                    // e.g. stored 0b001 and submitted 0b110 give 0b111, raising the count from 1
                    // to 3.
                    for (int k = 0; k < 3; k++)
                        newFlag.SetBit(k, flag.CheckBit(k) | starBits.CheckBit(k));

                    int newStars = newFlag.GetBitsCount(count: true);
                    if (oldStars != 3)
                    {
                        List<BonusInfo> bonus = config.GetBonusInfos();
                        bool change = false;
                        // Bonus entries are indexed by star count, so going from 1 to 3 stars pays
                        // bonus[1] and bonus[2]; indexes past the list length are skipped.
                        for (int i = oldStars; i < newStars; i++)
                        {
                            if (bonus.Count > i)
                            {
                                role.Player.GiveBonus(bonus[i].Type, bonus[i].ClassId, bonus[i].Amount, "远野之战");
                                change = true;
                            }
                        }
                        // The flag is saved only when some bonus was paid, so new stars with no
                        // matching bonus entry are not stored.
                        if (change)
                        {
                            DData bonusData = role.Player.Role.ExportBonus();
                            ret.Set("bonus", bonusData);
                            theme.SetTohnoTowerFlagValue(no, newFlag);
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
