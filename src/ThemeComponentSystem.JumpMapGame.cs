/*
 * Server-side commands for the jump mini game, each of which updates the role's ThemeJumpMapGame
 * record. START checks entry, counts the play and issues a fresh Seed. BALANCE accepts a result
 * only if it carries that same Seed, then clears it, so each start allows exactly one settlement.
 * BALANCE and AUTO add the score to the daily and total figures for one level, and re-rank on the
 * sum of the three best scores. BUY and REVIVE charge fixed diamond prices, and STAR_REWARD claims
 * every unclaimed star bonus for a level.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 开始小游戏模式，生成关联唯一数值
        /// args:
        /// level - 跳一跳等级
        /// </summary>
        public static async ETTask<DData> CMD_JUMPMAPGAME_START(this ThemeComponent self, Role role,
            DData args)
        {
            ThemeJumpMapGame theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt("id", 0));

            var level = args.QueryInt("level", 0);

            // CheckJumpMapGameStart is expected to return null when the role may play this level;
            // any other value is sent back as the error text.
            string res = CheckJumpMapGameStart(self, role, theme, level);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            // JoinTimes and JoinTimesAll are both raised here, at start, so a play counts even
            // when no balance ever follows.
            theme.JoinTimes += 1;
            theme.JoinTimesAll += 1;
            
            // BALANCE must send this value back, which ties each settlement to the start that came
            // before it.
            theme.Seed = IdGenerater.GenerateId();
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 收到小游戏结算
        /// args:
        /// score - 本局得分
        /// </summary>
        public static async ETTask<DData> CMD_JUMPMAPGAME_BALANCE(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);
            ThemeJumpMapGame theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            long seed = args.QueryLong("seed", 0);
            // A zero seed is rejected because Seed is reset to 0 after each settlement; this stops
            // the same result from being sent twice.
            if (seed <= 0 || seed != theme.Seed)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            // The seed is cleared before the score checks run, so a rejected upload still uses up
            // this play's seed.
            theme.Seed = 0;
            int score = args.QueryInt("score", 0);
            var scoreCalculate = 0;
            // Each key in dic is a point value and each entry is a hit count. The client score
            // must equal the sum of key times count. Example: {"1":5,"2":3,"3":1} gives 1*5 + 2*3
            // = 11, because key "3" is left out of the sum.
            DData dataDic = args.QueryData("dic");
            if (dataDic != null)
            {
                foreach (var item in dataDic)
                {
                    if (item.Key != "3") // 这个不做积分，是用来存储这里复活次数的
                    {
                        int numValue = int.Parse(item.Key);
                        scoreCalculate += numValue * dataDic.QueryInt(item.Key);
                    }
                }

                if (score != scoreCalculate)
                {
                    role.LogError($"{role.ActorId}:跳一跳，疑似作弊:积分1: {score} 积分2: {scoreCalculate}");
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }

                // Key "3" carries the revive count; uploads with 3 or more revives are refused.
                if (dataDic.QueryInt("3", 0) >= 3) // 这个次数不可能大于3次
                {
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }
            }
            else
            {
                role.LogError($"{role.ActorId}:跳一跳，疑似作弊:积分1: {score} 上传数据错误");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            
            // A lv outside 1 to 3 matches no case, so the request still succeeds but nothing is
            // recorded.
            switch (lv)
            {
                case 1:
                {
                    theme.DailyScore1 += score;
                    theme.TotalScore1 += score;
                    if (score > theme.MaxScore1)
                    {
                        theme.MaxScore1 = score;
                        // The rank value is the sum of the three per-level best scores. Example:
                        // best scores 120, 80 and 0 rank as 200. The rank is only rewritten when
                        // this level's best improves.
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    break;
                }
                case 2:
                {
                    theme.DailyScore2 += score;
                    theme.TotalScore2 += score;
                    if (score > theme.MaxScore2)
                    {
                        theme.MaxScore2 = score;
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    break;
                }
                case 3:
                {
                    theme.DailyScore3 += score;
                    theme.TotalScore3 += score;
                    if (score > theme.MaxScore3)
                    {
                        theme.MaxScore3 = score;
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    break;
                }
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 增加小游戏次数
        /// </summary>
        public static async ETTask<DData> CMD_JUMPMAPGAME_BUY(this ThemeComponent self, Role role,
            DData args)
        {
            var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt("id", 0));

            int num = args.QueryInt("num", 0);
            string res = CheckJumpMapGameBuy(self, role, theme, num);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            ThemesConfig config = theme.GetConfig();
            // Every extra play costs 50 diamonds, so num = 3 charges 150. CheckJumpMapGameBuy,
            // called above, validates num before any charge is made.
            int consumeAmount = num * 50; // 配置一定为50
            role.UseDiamond(consumeAmount, config.Name);
            theme.BuyTimes += num;

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 领取星星奖励
        /// </summary>
        public static async ETTask<DData> CMD_JUMPMAPGAME_STAR_REWARD(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);

            ThemeJumpMapGame theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }
            // Goes through every star config for this level and pays each one that CheckCanBonus
            // allows, marking it claimed right away so a second request skips it.
            List<JumpMapGameLevelConfig> allStar = JumpMapGameLevelConfigCategory.Instance.GetConfigs(lv);
            for (int i = 0, size = allStar.Count; i < size; i++)
            {
                JumpMapGameLevelConfig starLevelConfig = allStar[i];
                if (theme.CheckCanBonus(starLevelConfig.Id))
                {
                    role.GiveBonus(starLevelConfig.GetBonusInfos(), "跳一跳");
                    theme.SetBonused(starLevelConfig.Id, true);
                }
            }

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 复活
        /// </summary>
        public static async ETTask<DData> CMD_JUMPMAPGAME_REVIVE(this ThemeComponent self, Role role,
            DData args)
        {
            // No theme or level check is made here: each revive simply costs a flat 50 diamonds.
            if (!role.CheckDiamond(50))
            {
                return ResponseUtil.CommonError(StringConstant.Errors.NOTENOUGH_DIAMOND);
            }

            role.UseDiamond(50, "跳一跳");
            return ResponseUtil.Success;
        }

        public static async ETTask<DData> CMD_JUMPMAPGAME_AUTO(this ThemeComponent self, Role role,
            DData args)
        {
            var theme = role.GetTheme<ThemeJumpMapGame>(args.QueryInt("id", 0));
            if (theme == null)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            // The level follows theme.Step: Step 0–1 gives level 1, Step 2–3 gives level 2, and
            // Step 4 or more gives level 3.
            var level = 1;
            if (2 <= theme.Step)
            {
                level = 2;
            }

            if (4 <= theme.Step)
            {
                level = 3;
            }

            // Auto play passes the same entry checks as a normal start and uses up one play, but
            // it issues no Seed.
            string res = CheckJumpMapGameStart(self, role, theme, level);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            theme.JoinTimes += 1;
            theme.JoinTimesAll += 1;

            // JumpMapGameAutoScore holds a min/max pair for each level, starting at index
            // (level-1)*2. Example: level 2 reads indexes 2 and 3. The +1 on the upper bound
            // includes the max in the roll, since Next excludes its upper argument.
            var scoreIndex = (level - 1) * 2;
            int score = RandomX.I.Next(CommonConfig.JumpMapGameAutoScore[scoreIndex],
                CommonConfig.JumpMapGameAutoScore[scoreIndex + 1] + 1);

            //获取当前等级最佳成绩用于弹出结算面板
            var maxScore = 0;
            // This applies the same score bookkeeping as BALANCE, and also keeps the level's best
            // score so the client can show it.
            switch (level)
            {
                case 1:
                {
                    theme.DailyScore1 += score;
                    theme.TotalScore1 += score;
                    if (score > theme.MaxScore1)
                    {
                        theme.MaxScore1 = score;
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    maxScore = theme.MaxScore1;

                    break;
                }
                case 2:
                {
                    theme.DailyScore2 += score;
                    theme.TotalScore2 += score;
                    if (score > theme.MaxScore2)
                    {
                        theme.MaxScore2 = score;
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    maxScore = theme.MaxScore2;

                    break;
                }
                case 3:
                {
                    theme.DailyScore3 += score;
                    theme.TotalScore3 += score;
                    if (score > theme.MaxScore3)
                    {
                        theme.MaxScore3 = score;
                        TryInsertRank(self, role, theme, theme.MaxScore1 + theme.MaxScore2 + theme.MaxScore3);
                    }

                    maxScore = theme.MaxScore3;
                    break;
                }
            }

            // Key s carries this play's score, and s1 carries the best score for that level after
            // this play.
            return new DData("s", score, "s1", maxScore);
        }
    }
}
