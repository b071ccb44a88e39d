/*
 * Builds flat key/value records of finished battles for two modes. The rally version first looks
 * up both players' display names asynchronously, then builds the record.
 */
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
            // The two name lookups run one after the other, and each is awaited before the next
            // argument is built.
            return new DData(DKey.Guid, guid, "name", await Api.Figure.GetNameAsync(guid),
                DKey.Opponent, opponent, "opponentName", await Api.Figure.GetNameAsync(opponent),
                DKey.Round, round, DKey.No, no, "isWin", isWin);
        }

        /// <summary>
        /// 神之陨落一场战斗的记录：双方（guid、名字、战力）与胜负；version 为记录格式
        /// </summary>
        public static DData GetGodFallBattleResult(AreaGodFallBattle battle, int version)
        {
            return new DData("v", version, "atk", battle.Attacker, "atkName", battle.AtkName, "atkPower", battle.AtkPower,
                "def", battle.Defender, "defName", battle.DefName, "defPower", battle.DefPower, "isWin", battle.IsWin);
        }
    }
}
