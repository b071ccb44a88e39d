using ETModel;

namespace ETHotfix
{
    public static class BattleResult
    {
        /// <summary>
        /// 集结竞技一场战斗的记录：双方（guid 与名字）、轮次、关卡与胜负
        /// </summary>
        public static async ETTask<DData> GetRallyMatchBattleResult(string guid, string opponent, int round, int no, bool isWin)
        {
            return new DData(DKey.Guid, guid, "name", await Api.Figure.GetNameAsync(guid),
                DKey.Opponent, opponent, "opponentName", await Api.Figure.GetNameAsync(opponent),
                DKey.Round, round, DKey.No, no, "isWin", isWin);
        }
    }
}
