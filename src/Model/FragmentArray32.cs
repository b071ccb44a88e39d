/*
 * Value-type view over part of a shared int array, so every copy of the struct reads and writes
 * the same ints. Slots are 4 bits wide and numbered from 1, and Length is count times 8.
 */
namespace ETModel
{
    /// <summary>
    /// 把一段 int 数组当作 4 位一格的小数组（每个 int 8 格），格号从 1 起
    /// </summary>
    public struct FragmentArray32
    {
        private const int Bits = 4;

        private const int PerInt = 32 / Bits;

        private readonly int[] m_Array;

        private readonly int m_Offset;

        private readonly int m_Count;

        public FragmentArray32(int[] array, int count) : this(array, 0, count)
        {
        }

        public FragmentArray32(int[] array, int offset, int count)
        {
            this.m_Array = array;
            this.m_Offset = offset;
            this.m_Count = count;
        }

        public int Length => this.m_Count * PerInt;

        public int Get(int i)
        {
            // Out-of-range slots, including 0, read as 0 and are never written.
            if (i < 1 || i > this.Length)
            {
                return 0;
            }
            // Slot 10: (10-1)/8 = 1 selects the second int after the offset, and (9%8)*4 = 4
            // shifts to bits 4 to 7; masking with 0xF drops the sign bits of the shift.
            return this.m_Array[this.m_Offset + (i - 1) / PerInt] >> ((i - 1) % PerInt * Bits) & 0xF;
        }

        public void Set(int i, int value)
        {
            if (i < 1 || i > this.Length)
            {
                return;
            }
            int index = this.m_Offset + (i - 1) / PerInt;
            int shift = (i - 1) % PerInt * Bits;
            // The old nibble is cleared, then the new value is masked to 4 bits, so storing 17
            // keeps only 1.
            this.m_Array[index] = this.m_Array[index] & ~(0xF << shift) | (value & 0xF) << shift;
        }

        public int GetNonZeroCount()
        {
            int count = 0;
            for (int i = 1; i <= this.Length; i++)
            {
                if (this.Get(i) != 0)
                {
                    count++;
                }
            }
            return count;
        }

        public void CopyTo(ref FragmentArray32 other)
        {
            // Copies only as many slots as the shorter of the two views holds.
            for (int i = 1; i <= this.Length && i <= other.Length; i++)
            {
                other.Set(i, this.Get(i));
            }
        }
    }
}
