/*
 * Keeps the dice board's per-face used flags and per-tile claimed flags. IsAllDiced reports
 * whether faces 1 to 4 are all used, ResetDiced clears every face flag, and ResetTileBonused
 * clears only the tiles it is given. Level reads as at least 1 even when it is unstored or 0.
 */
namespace ETModel
{
    /// <summary>
    /// 美味骰子棋盘：ProgValue 为走过的总格数，ProgValue2 为本圈位置，Level 为圈数等级；四个骰面各用一次后重置
    /// </summary>
    public class YummyDraw : Theme
    {
        public YummyDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        private static readonly ThemeFlag s_Diced = new ThemeFlag("Diced");

        private static readonly ThemeFlag s_TileBonused = new ThemeFlag("TileBonused");

        /// <summary>
        /// 棋盘等级（从 1 起）
        /// </summary>
        public int Level { get => System.Math.Max(1, this.m_Data.QueryInt("Level")); set => this.Set("Level", value); }

        public bool IsDiced(int face) => s_Diced.Check(this, face);

        public void SetDiced(int face, bool diced) => s_Diced.Set(this, face, diced);

        /// <summary>
        /// Faces are numbered 1 to 4, and the check stops at the first unused face.
        /// </summary>
        public bool IsAllDiced()
        {
            for (int face = 1; face <= 4; face++)
            {
                if (!this.IsDiced(face))
                {
                    return false;
                }
            }
            return true;
        }

        public void ResetDiced() => s_Diced.Clear(this);

        public void SetTileBonused(int no, bool bonused) => s_TileBonused.Set(this, no, bonused);

        /// <summary>
        /// 新的一圈：清除 1..count 格的已领取
        /// </summary>
        public void ResetTileBonused(int count)
        {
            // Clears tiles 1 to count one by one instead of clearing the whole flag, so the flags
            // of tiles above count are kept; a count of 0 or less changes nothing.
            for (int no = 1; no <= count; no++)
            {
                s_TileBonused.Set(this, no, false);
            }
        }
    }
}
