/*
 * Each getter maps a cell number to the tuple for the line through that cell, so callers can walk
 * from its first cell to its last by the step. Size must be positive, because the row and column
 * come from division and remainder by it.
 */
namespace ETModel
{
    /// <summary>
    /// 集结拼图 Size×Size 格（格号 1..Size²，按行排）：连成一行、一列、主对角、副对角时领的奖励档
    /// 分别为 Row + 行号、Column + 列号、Diagonal、DiagonalX（行列号从 0 起）；
    /// 每组为 (奖励档, 第一格, 最后一格, 步长)，不在对角上的格奖励档为 0
    /// </summary>
    public class RallyPuzzleRule
    {
        public int Size { get; set; }

        public int Row { get; set; }

        public int Column { get; set; }

        public int Diagonal { get; set; }

        public int DiagonalX { get; set; }

        public (int, int, int, int) GetRow(int no)
        {
            int row = (no - 1) / this.Size;
            return (this.Row + row, row * this.Size + 1, row * this.Size + this.Size, 1);
        }

        public (int, int, int, int) GetColumn(int no)
        {
            int column = (no - 1) % this.Size;
            return (this.Column + column, column + 1, column + 1 + (this.Size - 1) * this.Size, this.Size);
        }

        public (int, int, int, int) GetDiagonal(int no)
        {
            // With Size 3, cell 5 has row and column index 1. It gives row (Row + 1, 4, 6, 1),
            // column (Column + 1, 2, 8, 3), diagonal (Diagonal, 1, 9, 4) and anti-diagonal
            // (DiagonalX, 3, 7, 2).
            bool on = (no - 1) / this.Size == (no - 1) % this.Size;
            return (on ? this.Diagonal : 0, 1, this.Size * this.Size, this.Size + 1);
        }

        public (int, int, int, int) GetDiagonalX(int no)
        {
            bool on = (no - 1) / this.Size + (no - 1) % this.Size == this.Size - 1;
            return (on ? this.DiagonalX : 0, this.Size, this.Size * (this.Size - 1) + 1, this.Size - 1);
        }
    }
}
