/*
 * Runs the session lifecycle of a flying mini-game: start spends a play and issues a fresh seed,
 * balance accepts one result bearing that seed and records its score, and buy exchanges diamonds
 * for extra plays. The seed is cleared as soon as it matches, even if a later check rejects the
 * result, so each start allows at most one balance attempt. Balance rejects results whose
 * invincible time, timing deviation or pickup totals fail plausibility checks before any score
 * changes.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 开始小游戏模式，生成关联唯一数值
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_FLAPPY_START(this ThemeComponent self, Role role, DData args)
        {
            YummyFlappy theme = role.GetTheme<YummyFlappy>(args.QueryInt("id", 0));

            string res = CheckYummyFlappyStart(self, role, theme);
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
        /// 
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_FLAPPY_BALANCE(this ThemeComponent self, Role role, DData args)
        {
            YummyFlappy theme = role.GetTheme<YummyFlappy>(args.QueryInt("id", 0));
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
            int score = args.QueryInt("score", 0);
            float invincible = args.QueryFloat("totalInvincible", 0);
            if (invincible > 9)
            {
                // 简单防止作弊验证
                role.LogError($"Flappy 总无敌时间太长，疑似作弊: {invincible} 秒 积分: {score}");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }
            int startTime = args.QueryInt("realStartTime", 0);
            float time = args.QueryFloat("realTime", 0);
            int now = DateMgr.Game.Now;
            // realTime is server seconds since the client's reported start; e.g. start 1000 and
            // now 1200 give 200, and a client time of 100 gives a deviation of 100, which fails
            // only when the score exceeds 5000.
            int realTime = now - startTime;
            float deviation = Math.Abs(time - realTime);
            if (score > 5000 && deviation > 90) // 大于5000分游戏时间偏差超过90秒认定为异常，小于5000分偏差不明显
            {
                role.LogError($"Flappy 实际时间偏差大于{deviation}秒，疑似作弊: 服务端时间：{realTime} = {now} - {startTime}  客户端时间：{time} 积分: {score}");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            // nums is a flat list of kind and count pairs; a trailing unpaired value is ignored.
            int[] nums = args.QueryIntArray("nums");
            int total = 0; // 拾取物计算出的积分
            int cost = 0; // 扣除血量
            for (int i = 0; i < nums.Length; i+=2)
            {
                if (i == nums.Length - 1)
                {
                    break;
                }

                int kind = nums[i];
                int count = nums[i + 1];
                // Kinds 1, 2 and 3 add count times 1, 10 and 20 to the pickup score; kinds 98 and
                // 99 break out of the switch to add count to the health cost; other kinds are
                // ignored. E.g. [1,5,2,3,99,2] gives total 35 and cost 2.
                switch (kind)
                {
                    case 1:
                    {
                        total += count;
                        continue;
                    }
                    case 2:
                    {
                        total += count * 10;
                        continue;
                    }
                    case 3:
                    {
                        total += count * 20;
                        continue;
                    }
                    case 98:
                    case 99:
                    {
                        break;
                    }
                    default:
                    {
                        continue;
                    }
                }
                
                cost += count;
            }

            // The reported score may not exceed what the pickups account for, and at most 3 health
            // may be lost.
            if (total < score || cost > 3) // 虽然积分是已经得到进入统计了的。但是需要判断扣除数量
            {
                role.LogError($"Flappy 疑似作弊: 积分: {score}|{total}  实际扣除血量: {cost}");
                return ResponseUtil.CommonError(StringConstant.Errors.DATA_ERROR);
            }

            theme.DailyScore += score;
            theme.TotalScore += score;
            // The rank is updated only on a new personal best, with that best as the value.
            if (score > theme.MaxScore)
            {
                theme.MaxScore = score;
                TryInsertRank(self, role, theme, score);
            }
            
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 增加小游戏次数
        /// </summary>
        public static async ETTask<DData> CMD_YUMMY_FLAPPY_BUY(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<YummyFlappy>(args.QueryInt("id", 0));
            
            int num = args.QueryInt("num", 0);
            string res = CheckYummyFlappyBuy(self, role, theme, num);
            if (res != null)
            {
                return ResponseUtil.CommonError(res);
            }
            
            ThemesConfig config = theme.GetConfig();
            // Each purchased play costs 50 diamonds, so num 3 costs 150; num goes through
            // CheckYummyFlappyBuy before any charge.
            int consumeAmount = num * 50; // 配置一定为50
            role.UseDiamond(consumeAmount, config.Name);
            theme.BuyTimes += num;
            
            return ResponseUtil.Success;
        }
    }
}
