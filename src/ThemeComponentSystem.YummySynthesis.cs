/*
 * Runs a three-level merge mini-game: start validates the requested level and issues a seed,
 * balance checks the seed and recomputes the score from the client's per-key counts before
 * recording it, buy trades diamonds for plays, and star reward pays every star entry of a level
 * that the theme allows. Scores are kept per level as daily, total and best values, and the rank
 * value is the sum of the three level bests.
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
        /// level - 2048等级
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_SYNTHESIS_START(this ThemeComponent self, Role role,
            DData args)
        {
            YummySynthesis theme = role.GetTheme<YummySynthesis>(args.QueryInt("id", 0));

            var level = args.QueryInt("level", 0);

            string res = CheckYummySynthesisStart(self, role, theme, level);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            theme.JoinTimes += 1;
            theme.Seed = IdGenerater.GenerateId();
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 收到小游戏结算
        /// args:
        /// score - 本局得分
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_SYNTHESIS_BALANCE(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);
            YummySynthesis theme = role.GetTheme<YummySynthesis>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            long seed = args.QueryLong("seed", 0);
            if (seed <= 0 || seed != theme.Seed)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            theme.Seed = 0;
            // Sets the tally to 1 so a recorded result always counts as a play.
            if (theme.JoinTimes == 0) //等级结算小于0的，因为网络原因，开始请求丢失，这时候没有次数，修复一下
            {
                theme.JoinTimes += 1;
            }

            int score = args.QueryInt("score", 0);
            var scoreCalculate = 0;
            DData dataDic = args.QueryData("dic");
            if (dataDic != null)
            {
                // Each key of dic is parsed as an index into YummySynthesisAddScroe and each value
                // is a count; e.g. keys mapping to 4 and 8 with counts 2 and 1 give 16. int.Parse
                // throws on a non-numeric key.
                foreach (var item in dataDic)
                {
                    int numValue = CommonConfig.YummySynthesisAddScroe[int.Parse(item.Key)];
                    scoreCalculate += numValue * (int) item.Value;
                }
            }
            else
            {
                role.LogError($"{role.ActorId}:2048小游戏，疑似作弊:积分1: {score} 上传数据错误");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            // The reported score must equal the recomputed value exactly.
            if (score != scoreCalculate)
            {
                role.LogError($"{role.ActorId}:2048小游戏，疑似作弊:积分1: {score} 积分2: {scoreCalculate}");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            // lv picks which level's scores are updated; any value other than 1, 2 or 3 records
            // nothing yet still returns success.
            switch (lv)
            {
                case 1:
                {
                    theme.DailyScore1 += score;
                    theme.TotalScore1 += score;
                    if (score > theme.MaxScore1)
                    {
                        theme.MaxScore1 = score;
                        // The rank gets the sum of all three bests, e.g. bests 100, 250 and 0
                        // submit 350.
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
        public static async ETTask<DData> CMD_YUMMY_SYNTHESIS_BUY(this ThemeComponent self, Role role,
            DData args)
        {
            var theme = role.GetTheme<YummySynthesis>(args.QueryInt("id", 0));

            int num = args.QueryInt("num", 0);
            string res = CheckYummySynthesisBuy(self, role, theme, num);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            ThemesConfig config = theme.GetConfig();
            // Same fixed price as the flying game: 50 diamonds per play, charged only after
            // CheckYummySynthesisBuy passes.
            int consumeAmount = num * 50; // 配置一定为50
            role.UseDiamond(consumeAmount, config.Name);
            theme.BuyTimes += num;

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 领取星星奖励
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_SYNTHESIS_STAR_REWARD(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);
            YummySynthesis theme = role.GetTheme<YummySynthesis>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }
            List<YummySynthesisLevelConfig> allStar = YummySynthesisLevelConfigCategory.Instance.GetConfigs(lv);
            // Pays every star entry of lv for which CheckCanBonus passes, then marks it with
            // SetBonused.
            for (int i = 0, size = allStar.Count; i < size; i++)
            {
                YummySynthesisLevelConfig starLevelConfig = allStar[i];
                if (theme.CheckCanBonus(starLevelConfig.Id))
                {
                    role.GiveBonus(starLevelConfig.GetBonusInfos(), "美味2048");
                    theme.SetBonused(starLevelConfig.Id, true);
                }
            }

            return ResponseUtil.Success;
        }
    }
}
