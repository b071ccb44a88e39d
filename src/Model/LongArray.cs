/*
 * Keeps a pooled, growable list of longs in a public array whose used prefix is tracked by
 * m_Count. Create takes an instance from Pool and gives it a fresh array, Add and Insert double
 * the array when it is full, and RemoveAll compacts in place. Dispose drops the array and returns
 * the object to the pool, so a disposed instance must not be touched afterwards.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 可回收的 long 数组（目标 id 列表）；Array 为 null 表示已被释放
    /// </summary>
    public class LongArray : Pool<LongArray>
    {
        public long[] Array;

        private int m_Count;

        public static LongArray Create(int capacity = 4, bool fresh = false)
        {
            LongArray array = Take(fresh);
            // Capacity is clamped to at least 1 so doubling in Grow can never stay at zero;
            // Create(0) gives length 1, then 2 and 4 on later adds.
            array.Array = new long[Math.Max(1, capacity)];
            array.m_Count = 0;
            return array;
        }

        /// <summary>
        /// Length and Count both give the used count, not Array.Length.
        /// </summary>
        public int Length => this.m_Count;

        public int Count => this.m_Count;

        /// <summary>
        /// Reads and writes the backing array directly, so only the array bounds are checked, not
        /// Count.
        /// </summary>
        public long this[int index]
        {
            get => this.Array[index];
            set => this.Array[index] = value;
        }

        private void Grow()
        {
            // Grows only when every slot is used, doubling the length: a capacity of 4 becomes 8
            // on the fifth Add.
            if (this.m_Count == this.Array.Length)
            {
                System.Array.Resize(ref this.Array, this.Array.Length * 2);
            }
        }

        public void Add(long value)
        {
            this.Grow();
            this.Array[this.m_Count++] = value;
        }

        public void Insert(int index, long value)
        {
            this.Grow();
            // Shifts the elements from index onward one slot right; index must lie between 0 and
            // Count, or Array.Copy throws.
            System.Array.Copy(this.Array, index, this.Array, index + 1, this.m_Count - index);
            this.Array[index] = value;
            this.m_Count++;
        }

        public bool Contains(long value)
        {
            // Searches only the first Count slots, so values left past the count are not matched.
            return System.Array.IndexOf(this.Array, value, 0, this.m_Count) >= 0;
        }

        public void Remove(long value)
        {
            this.RemoveAll(v => v == value);
        }

        public void RemoveAll(Predicate<long> match)
        {
            // Copies each non-matching value down to the next write position, keeping order;
            // [1,2,1,3] with 1 removed becomes [2,3] with Count 2, and the slots past Count keep
            // their old values.
            int count = 0;
            for (int i = 0; i < this.m_Count; i++)
            {
                if (!match(this.Array[i]))
                {
                    this.Array[count++] = this.Array[i];
                }
            }
            this.m_Count = count;
        }

        /// <summary>
        /// 只留前 count 个
        /// </summary>
        public void Truncate(int count)
        {
            // Clamps to the range 0..Count, so Truncate never grows the list: Truncate(-1) empties
            // it, and Truncate(10) on 3 items leaves 3.
            this.m_Count = Math.Min(this.m_Count, Math.Max(0, count));
        }

        public void Sort(Comparison<long> comparison)
        {
            // Sorts only the used range, not the spare slots.
            System.Array.Sort(this.Array, 0, this.m_Count, Comparer<long>.Create(comparison));
        }

        public LongArray Copy()
        {
            // The copy comes from the pool through Create with capacity equal to Count, with a
            // minimum of 1; it must be disposed on its own.
            LongArray copy = Create(this.m_Count);
            System.Array.Copy(this.Array, copy.Array, this.m_Count);
            copy.m_Count = this.m_Count;
            return copy;
        }

        public override void Dispose()
        {
            // A second Dispose returns here, so the instance is not pushed to the pool twice.
            if (this.IsDisposed)
            {
                return;
            }
            // A null Array marks the instance as released; Create allocates a new array when the
            // object is taken again.
            this.Array = null;
            this.m_Count = 0;
            base.Dispose();
        }
    }
}
