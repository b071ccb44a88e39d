/*
 * Runs a dice board game for a theme: each roll picks a step of 1 to 4 by config weight among
 * faces not yet used in the current cycle, moves along a ring of board cells, and pays the rewards
 * of cells passed over or landed on. FixRoundTimes first caps the roll count so a batch stops at
 * the end of the current lap, and CheckYummyDraw gates the request. GiveCellBonus turns a cell's
 * type into a concrete reward using the level config. Completing a lap raises the level and resets
 * the tile flags; the dice item is charged per roll actually made and total progress is submitted
 * to the rank.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 投掷骰子
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_DRAW(this ThemeComponent self, Role role, DData args)
        {
            YummyDraw theme = role.GetTheme<YummyDraw>(args.QueryInt("id", 0));
            if (theme == null)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            ThemesConfig config = theme.GetConfig();
            int itemId = config.GetItem();
            int times = args.QueryInt("times", 0);
            if (times == 0)
                times = Math.Min(10, role.GetItemNum(itemId)); // 最多可以投掷10次
            
            var itemNum = role.GetItemNum(theme.GetConfig().GetItem());
            // Rolls are also capped at the held item count; with none held this clamp is skipped.
            if (itemNum > 0 && times >= itemNum)
            {
                times = itemNum;
            }

            Dictionary<int, YummyDrawPropConfig> props = YummyDrawPropConfigCategory.Instance.GetConfigs(config.Id);
            times = FixRoundTimes(theme, props.Count, times);

            string res = CheckYummyDraw(self, role, theme, times);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }
            
            int level = theme.Level;
            int progValue2 = theme.ProgValue2;
            YummyDrawLevelConfig levelConfig = YummyDrawLevelConfigCategory.Instance.GetConfig(config.Id, level);
            DData data = new DData();
            List<int> dice = new List<int>();
            // weights[i] is the weight for a step of i + 1; a face already used this cycle, or one
            // whose target cell has no config, gets weight 0.
            int[] weights = new int[4];
            for (int t = 0; t < times; t++)
            {
                int totalWeight = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (theme.IsDiced(i + 1))
                    {
                        weights[i] = 0;
                    }
                    else
                    {
                        YummyDrawPropConfig prop = props.GetValue(progValue2 + i + 1);
                        if (prop == null)
                        {
                            weights[i] = 0;
                        }
                        else
                        {
                            weights[i] = prop.Weight;
                            totalWeight += prop.Weight;
                        }
                    }
                }

                // Select returns a face index 0 to 3, turned into a step of 1 to 4.
                int step = RandomX.I.Select(weights, totalWeight) + 1;
                // Cells passed over pay only when their type is 1, while the landing cell always
                // pays; e.g. at position 5 with step 3, cells 6 and 7 pay only if type 1 and cell
                // 8 pays.
                for (int i = 1; i < step; i++)
                {
                    YummyDrawPropConfig prop = props.GetValue(progValue2 + i);
                    if (prop.Type == 1)
                    {
                        GiveCellBonus(role, prop, config, levelConfig, level);
                        theme.SetTileBonused(prop.No, true);
                    }
                }

                YummyDrawPropConfig cfg = props.GetValue(progValue2 + step);
                GiveCellBonus(role, cfg, config, levelConfig, level);
                theme.SetTileBonused(cfg.No, true);
                role.GiveBonus(levelConfig.Item1, levelConfig.Num1, config.Name);
                role.GiveBonus(levelConfig.Item2, levelConfig.Num2, config.Name);
                theme.ProgValue += step;
                progValue2 += step;
                // Reaching or passing the board size wraps the position, e.g. 18 + 4 on a 20-cell
                // board gives 2, raises the level (stored clamped to the group count) and ends the
                // batch by setting times to 0.
                if (progValue2 >= props.Count)
                {
                    progValue2 -= props.Count;
                    level++;
                    int max = YummyDrawLevelConfigCategory.Instance.GetGroupCount(config.Id);
                    theme.Level = Math.Min(max, level);
                    levelConfig = YummyDrawLevelConfigCategory.Instance.GetConfig(config.Id, level);
                    theme.ResetTileBonused(props.Count);
                    times = 0;
                }

                theme.ProgValue2 = progValue2;
                dice.Add(step);
                // Each face can be used once per cycle; when all four are used the set is cleared.
                theme.SetDiced(step, true);
                if (theme.IsAllDiced())
                {
                    theme.ResetDiced();
                }

                role.AddDailyRecord(1021); // 每天游玩次数
            }

            // dice.Count is the number of rolls actually made, which can be below the requested
            // times when a lap ends early.
            role.CostItem(itemId, dice.Count, config.Name); // 本圈走完时提前结束，只扣实际投掷的次数
            TryInsertRank(self, role, theme, theme.ProgValue);

            data.Set("d", dice);
            data.Set("rewards", role.ExportBonus());
            return data;
        }

        /// <summary>
        /// 计算走完本圈前可投掷的次数
        /// </summary>
        private static int FixRoundTimes(YummyDraw theme, int maxStep, int times)
        {
            // Counts how many requested rolls fit before the lap ends, assuming unused faces are
            // rolled smallest first and later rolls take steps 1, 2, 3 and so on; e.g. board 20 at
            // position 15 with no faces used reaches 21 on the third roll, so 3 is returned.
            if (times <= 1)
            {
                return times;
            }
            
            int count = 0;
            // The position comes from total progress modulo the board size, not from ProgValue2.
            int position = theme.ProgValue % maxStep;
            for (int i = 0; i < 4; i++)
            {
                if (times <= 0)
                {
                    break;
                }
                if (!theme.IsDiced(i + 1))
                {
                    position += i + 1;
                    times -= 1;
                    count += 1;
                    if (position >= maxStep)
                    {
                        return count;
                    }
                }
            }

            for (int i = 1; i <= times; i++)
            {
                position += i;
                count += 1;
                if (position >= maxStep)
                {
                    return count;
                }
            }

            return count;
        }

        /// <summary>
        /// 给格子对应奖励
        /// </summary>
        private static void GiveCellBonus(Role role, YummyDrawPropConfig cfg, ThemesConfig config,
            YummyDrawLevelConfig levelConfig, int level)
        {
            // Type 0 pays the first fixed item; type 1 pays the item and amount for the current
            // level, falling back to the last entry when level exceeds the array, e.g. level 5
            // with 3 entries uses index 2; type 2 draws a food by FoodProps weight and an amount
            // between its lower and upper bounds; type 3 pays the level's bonus list.
            switch (cfg.Type)
            {
                case 0:
                {
                    role.GiveBonus(cfg.Items[0], cfg.Nums[0], config.Name);
                    break;
                }
                case 1:
                {
                    int[] items = cfg.Items;
                    int[] nums = cfg.Nums;
                    role.GiveBonus(items[Math.Min(level, items.Length) - 1], nums[Math.Min(level, nums.Length) - 1],
                        config.Name);
                    break;
                }
                case 2:
                {
                    int idx = RandomX.I.Select(levelConfig.FoodProps, -1);
                    int num = RandomX.I.Select(levelConfig.FoodLower[idx], levelConfig.FoodUpper[idx]);
                    role.GiveBonus(levelConfig.Foods[idx], num, config.Name);
                    break;
                }
                case 3:
                {
                    role.GiveBonus(levelConfig.GetBonusInfos(), config.Name);
                    break;
                }
                default:
                {
                    Log.Error($"Not support {nameof(YummyDrawPropConfig)} of type {cfg.Type}");
                    break;
                }
            }
        }
    }
}
