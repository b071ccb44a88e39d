/*
 * Packs small per-id values into a list of longs stored under Key in an entity's data, using Width
 * bits per id. Get and Set find an id by dividing it by the slots per long and shifting by the
 * remainder. Set pads the list with zeros and marks the entity dirty, Clear drops the key, and
 * Dump lists the nonzero values.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 存档位段：把按 id 编号的小数值（每个占 Width 位）紧凑地存在实体数据某个键下的 long 列表里
    /// </summary>
    public class DBits<T> where T : DEntity
    {
        public string Key { get; }

        public int Width { get; }

        /// <summary>
        /// Slots per long. With Width 3, 64 / 3 gives 21 slots, and the top bit of each long goes
        /// unused.
        /// </summary>
        private int PerLong => 64 / this.Width;

        /// <summary>
        /// Width 64 or more uses all bits, because in C# 1L &lt;&lt; 64 shifts by 0 and would give
        /// a mask of 0.
        /// </summary>
        private long Mask => this.Width >= 64 ? -1L : (1L << this.Width) - 1;

        public DBits(string key, int width = 1)
        {
            this.Key = key;
            this.Width = width;
        }

        public int Get(T entity, int id)
        {
            List<long> bits = entity.GetReadOnlyData().QueryLongList(this.Key);
            // For example, Width 2 gives 32 slots per long, so id 70 lands in long 2 at bit 12.
            int index = id / this.PerLong;
            // A negative id, a missing key, or an index past the end of the list all read as 0.
            if (id < 0 || bits == null || index >= bits.Count)
            {
                return 0;
            }
            return (int)((bits[index] >> (id % this.PerLong * this.Width)) & this.Mask);
        }

        public bool Check(T entity, int id) => this.Get(entity, id) != 0;

        public void Set(T entity, int id, int value)
        {
            if (id < 0)
            {
                return;
            }
            DData data = entity.GetReadOnlyData();
            List<long> bits = data.QueryLongList(this.Key) ?? new List<long>();
            int index = id / this.PerLong;
            // Pads with zero longs until the index exists; ids in the new longs read as 0.
            while (bits.Count <= index)
            {
                bits.Add(0);
            }
            int shift = id % this.PerLong * this.Width;
            // Clears the slot and then ORs in the masked value, so bits of value beyond Width are
            // dropped: with Width 2, value 5 stores 1.
            bits[index] = (bits[index] & ~(this.Mask << shift)) | ((value & this.Mask) << shift);
            // Writing the list back under Key covers the case where a new list was created above.
            data.Set(this.Key, bits);
            entity.SetDirty();
        }

        public void Clear(T entity)
        {
            entity.GetReadOnlyData().Remove(this.Key);
            entity.SetDirty();
        }

        /// <summary>
        /// 导出 1..maxId 中非 0 的值：{id: value}
        /// </summary>
        public DData Dump(T entity, int maxId)
        {
            DData result = new DData();
            // The loop starts at 1, so id 0 is never dumped.
            for (int id = 1; id <= maxId; id++)
            {
                int value = this.Get(entity, id);
                if (value != 0)
                {
                    result.SetInt(id.ToString(), value);
                }
            }
            return result;
        }
    }
}
