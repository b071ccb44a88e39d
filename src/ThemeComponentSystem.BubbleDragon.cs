/*
 * Runs a bubble-shooter mini game inside an event, with each request naming the role's
 * BubbleDragon record by "id". Starting a round counts a join and stores a fresh seed. Settling a
 * round must echo that seed, and the score is then recomputed from uploaded hit counts before it
 * is added to per-level daily, total and best scores. Extra rounds are bought with diamonds, and
 * star rewards are claimed per level from the level config list.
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
        /// level - 泡泡龙等级
        /// </summary>
        public static async ETTask<DData> CMD_HALLOWEEN_BUBBLE_START(this ThemeComponent self, Role role,
            DData args)
        {
            BubbleDragon theme = role.GetTheme<BubbleDragon>(args.QueryInt("id", 0));

            var level = args.QueryInt("level", 0);

            string res = CheckBubbleDragonStart(self, role, theme, level);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            // The new seed replaces any earlier one, so a round that was started but never settled
            // can no longer be balanced.
            theme.JoinTimes += 1;
            theme.Seed = IdGenerater.GenerateId();
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 收到小游戏结算
        /// args:
        /// score - 本局得分
        /// </summary>
        public static async ETTask<DData> CMD_HALLOWEEN_BUBBLE_BALANCE(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);
            BubbleDragon theme = role.GetTheme<BubbleDragon>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }

            long seed = args.QueryLong("seed", 0);
            if (seed <= 0 || seed != theme.Seed)
            {
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            // The seed is cleared before the score check, so each seed settles at most one balance
            // request, even one that is then rejected.
            theme.Seed = 0;
            int score = args.QueryInt("score", 0);
            var scoreCalculate = 0;
            DData dataDic = args.QueryData("check");
            if (dataDic != null)
            {
                // Each level owns two consecutive entries of the score table. Level 2 reads
                // indexes 2 and 3. If those entries were 10 and 30, then k1 = 3 and k2 = 1 would
                // require a reported score of 60.
                int addScore1 = CommonConfig.HalloweenBubbleAddScroe[(lv - 1) * 2];
                int addScore2 = CommonConfig.HalloweenBubbleAddScroe[(lv - 1) * 2 + 1];

                scoreCalculate += addScore1 * dataDic.QueryInt("k1", 0);
                scoreCalculate += addScore2 * dataDic.QueryInt("k2", 0);
                
                // The client's score must match the recomputed value exactly. A mismatch is logged
                // with both values and nothing is recorded.
                if (score != scoreCalculate)
                {
                    role.LogError($"{role.ActorId}:泡泡龙，疑似作弊:积分1: {score} 积分2: {scoreCalculate}");
                    return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
                }
            }
            else
            {
                role.LogError($"{role.ActorId}:泡泡龙，疑似作弊:积分1: {score} 上传数据错误");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            
            // A level outside 1 to 3 matches no case, so the request succeeds without changing any
            // score.
            switch (lv)
            {
                case 1:
                {
                    theme.DailyScore1 += score;
                    theme.TotalScore1 += score;
                    // The rank is updated only when this round sets a new best for the level. The
                    // ranked value is the sum of the three per-level bests, so improving one level
                    // raises the whole entry.
                    if (score > theme.MaxScore1)
                    {
                        theme.MaxScore1 = score;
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
        public static async ETTask<DData> CMD_HALLOWEEN_BUBBLE_BUY(this ThemeComponent self, Role role,
            DData args)
        {
            var theme = role.GetTheme<BubbleDragon>(args.QueryInt("id", 0));

            int num = args.QueryInt("num", 0);
            string res = CheckBubbleDragonBuy(self, role, theme, num);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }

            ThemesConfig config = theme.GetConfig();
            // Each extra round costs a flat 50 diamonds, so buying 3 rounds costs 150. The price
            // is not read from the config.
            int consumeAmount = num * 50; // 配置一定为50
            role.UseDiamond(consumeAmount, config.Name);
            // Rounds are credited only after the diamonds are spent. CheckBubbleDragonBuy has
            // already validated num and the role's balance.
            theme.BuyTimes += num;

            return ResponseUtil.Success;
        }

        /// <summary>
        /// 领取星星奖励
        /// </summary>
        public static async ETTask<DData> CMD_HALLOWEEN_BUBBLE_STAR_REWARD(this ThemeComponent self, Role role,
            DData args)
        {
            int lv = args.QueryInt("lv", 0);
            BubbleDragon theme = role.GetTheme<BubbleDragon>(args.QueryInt("id", 0));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError(StringConstant.Errors.ACTIVITY_OVER);
            }
            List<HalloweenBubbleLevelConfig> allStar = HalloweenBubbleLevelConfigCategory.Instance.GetConfigs(lv);
            for (int i = 0, size = allStar.Count; i < size; i++)
            {
                HalloweenBubbleLevelConfig starLevelConfig = allStar[i];
                // Every claimable star entry of the level is paid in one request. SetBonused then
                // marks the entry, so repeated calls grant nothing twice.
                if (theme.CheckCanBonus(starLevelConfig.Id))
                {
                    role.GiveBonus(starLevelConfig.GetBonusInfos(), "泡泡龙");
                    theme.SetBonused(starLevelConfig.Id, true);
                }
            }

            return ResponseUtil.Success;
        }
    }
}
