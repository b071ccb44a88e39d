/*
 * Battlefield layout helpers: which battle types are fought against other players' teams, and how
 * land and air rows map to heights.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战场：地面 10 行、空中 8 行；敌方从 EnemyStartX 起
    /// </summary>
    public class MapComponent : SingleComponent<MapComponent>
    {
        public const int EnemyStartX = 20;

        /// <summary>
        /// 与其他玩家队伍对战的战斗类型
        /// </summary>
        public static bool IsPlayerBattle(BattleType battleType)
        {
            switch (battleType)
            {
                case BattleType.Ladder:
                case BattleType.ExercisePvp:
                case BattleType.Duel:
                case BattleType.LegionWar:
                case BattleType.RallyMatch:
                case BattleType.Arena:
                case BattleType.ThemeHeroPVP:
                    return true;
            }
            return false;
        }

        public Fix64 GetLoadY(int row, bool isLand, BaseBattleField battleField)
        {
            // Air rows sit above the ten land rows: air row 3 maps to y = 13, and land row 3 to y
            // = 3.
            return isLand ? (Fix64)row : (Fix64)(10 + row);
        }

        public int GetMaxRow(int site)
        {
            // Any site other than Air, including unknown values, gets the land row count of 10.
            return site == (int)MapSite.Air ? 8 : 10;
        }
    }
}
