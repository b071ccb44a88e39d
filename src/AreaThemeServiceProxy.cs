/*
 * Lucky-code state for the area, with both issued codes and drawn board stored per key
 * "id/StartTime", so a new period of the same theme starts empty. EXCHANGE issues a unique code
 * while the period has not ended. DISPLAY lists every code issued for the period. BOARD first
 * draws any stages that ended since the last call, then reports the winners. ResetAsync clears
 * both maps.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 区域服一侧的幸运码（服务 2）：为完成的任务发不重复的六位码，展示本期发出的码；
    /// 每个阶段（StepTime，不分阶段时为整期）结束后从该阶段结束前发出、尚未开出的码中开出一个，排成开奖榜
    /// </summary>
    [PlayServiceProxy(AppType.Area, 2)]
    public class AreaThemeServiceProxy : AreaPlayServiceProxy
    {
        protected AreaLuckyCodeService self;
        public override IPlayService Provider => self;

        protected override void OnInitialized()
        {
            self = PlayServiceSystem.GetOrNewService<AreaLuckyCodeService>(SingleComponent<AreaPlayServiceComponent>.Instance, Id);
        }

        public override async ETTask ResetAsync()
        {
            self.Codes.Clear();
            self.Board.Clear();
        }

        private static string GetKey(ThemesConfig config) => $"{config.Id}/{config.StartTime}";

        /// <summary>
        /// Creates the list on first use, so an unused period displays an empty list.
        /// </summary>
        private List<DData> GetCodes(ThemesConfig config)
        {
            if (!self.Codes.TryGetValue(GetKey(config), out List<DData> codes))
            {
                self.Codes[GetKey(config)] = codes = new List<DData>();
            }
            return codes;
        }

        [ServerCommand(10301)]
        public async ETTask<DData> G2AS_AREA_LUCKY_CODE_EXCHANGE(DData args)
        {
            ThemesConfig config = ThemesConfigCategory.Instance.Get(args.QueryInt("id"));
            // Issuing stops at EndTime; StartTime is not checked here.
            if (config == null || DateMgr.Game.Now >= config.EndTime)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            List<DData> codes = GetCodes(config);
            int code;
            // Redraws until the code is unused in this period; codes run from 100000 to 999999.
            do
            {
                code = RandomX.I.Next(100000, 1000000);
            }
            while (codes.Exists(c => c.QueryInt("code") == code));
            // "time" records when the code was issued, which BOARD uses to decide which stages it
            // can win.
            codes.Add(new DData("code", code, "role", args.QueryLong("role"), "index", args.QueryInt("index"), "time", DateMgr.Game.Now));
            return new DData("value", code);
        }

        [ServerCommand(10302)]
        public async ETTask<DData> G2AS_AREA_LUCKY_CODE_DISPLAY(DData args)
        {
            ThemesConfig config = ThemesConfigCategory.Instance.Get(args.QueryInt("id"));
            if (config == null)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            return new DData("codes", GetCodes(config));
        }

        [ServerCommand(10303)]
        public async ETTask<DData> G2AS_AREA_LUCKY_CODE_BOARD(DData args)
        {
            ThemesConfig config = ThemesConfigCategory.Instance.Get(args.QueryInt("id"));
            if (config == null)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            List<DData> codes = GetCodes(config);
            if (!self.Board.TryGetValue(GetKey(config), out List<int> board))
            {
                self.Board[GetKey(config)] = board = new List<int>();
            }
            // Stage length is StepTime when set, otherwise the whole period as a single stage.
            int step = config.StepTime > 0 ? config.StepTime : config.EndTime - config.StartTime;
            // Counts fully ended stages, capped at EndTime: start 0, step 100 and now 250 give 2.
            // A zero-length period has none, and before StartTime the count is 0 or negative.
            int ended = step > 0 ? (System.Math.Min(DateMgr.Game.Now, config.EndTime) - config.StartTime) / step : 0;
            // Each missing stage is drawn once and then kept. Stage k's pool holds codes issued
            // before its end that have not won an earlier stage, and an empty pool records 0.
            while (board.Count < ended)
            {
                int end = config.StartTime + (board.Count + 1) * step;
                List<int> pool = codes.Where(c => c.QueryInt("time") < end).Select(c => c.QueryInt("code")).Except(board).ToList();
                board.Add(pool.Count > 0 ? pool[RandomX.I.Next(pool.Count)] : 0);
            }
            List<DData> result = new List<DData>();
            for (int i = 0; i < board.Count; i++)
            {
                // Stages recorded as 0 had no codes and are left out of the result.
                if (board[i] != 0)
                {
                    // The winner's role is looked up from the issued code entry.
                    result.Add(new DData("stage", i + 1, "code", board[i], "role", codes.First(c => c.QueryInt("code") == board[i]).QueryLong("role")));
                }
            }
            return new DData("board", result);
        }
    }
}
