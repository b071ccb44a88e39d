using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 可设种子的随机数（xorshift64*），同一种子得到同一序列
    /// </summary>
    public class RandomX : IDisposable
    {
        /// <summary>
        /// 全局随机数
        /// </summary>
        public static readonly RandomX I = new RandomX(DateTime.UtcNow.Ticks);

        /// <summary>
        /// Never zero after SetSeed or Dispose, because a zero xorshift state would stay zero
        /// forever.
        /// </summary>
        private ulong m_State;

        public RandomX(long seed)
        {
            this.SetSeed(seed);
        }

        public static RandomX Get(long seed)
        {
            return new RandomX(seed);
        }

        public void SetSeed(long seed)
        {
            // splitmix64 打散种子，避免 0 状态
            ulong z = (ulong)seed + 0x9E3779B97F4A7C15UL;
            z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
            z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
            // OR-ing with 1 forces the low bit on, so the state is nonzero for any seed.
            this.m_State = (z ^ (z >> 31)) | 1UL;
        }

        private ulong NextULong()
        {
            this.m_State ^= this.m_State >> 12;
            this.m_State ^= this.m_State << 25;
            this.m_State ^= this.m_State >> 27;
            // The shifts by 12, 25 and 27 update the stored state. The multiply only scrambles the
            // returned value and does not change the state.
            return this.m_State * 0x2545F4914F6CDD1DUL;
        }

        /// <summary>
        /// [0, max)
        /// </summary>
        public int Next(int max)
        {
            if (max <= 0)
            {
                return 0;
            }
            // Takes the 64-bit output modulo max. A max of 0 or less returns 0 without advancing
            // the state.
            return (int)(this.NextULong() % (ulong)max);
        }

        /// <summary>
        /// [min, max)
        /// </summary>
        public int Next(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            // For example, Next(3, 8) draws Next(5), which is 0..4, and returns 3..7. An empty or
            // reversed range returns min without drawing.
            return min + this.Next(max - min);
        }

        /// <summary>
        /// 按百分比概率 prop 掷 times 次，返回命中次数
        /// </summary>
        public int SelectTimes(int prop, int times)
        {
            int hit = 0;
            for (int i = 0; i < times; i++)
            {
                // prop is a percentage. Next(100) gives 0..99, so prop 30 hits on 30 of the 100
                // outcomes, prop 0 never hits and prop 100 or more always hits.
                if (this.Next(100) < prop)
                {
                    hit++;
                }
            }
            return hit;
        }

        /// <summary>
        /// [0, max) 除以 scale，如 Next(100f, 10000) 得到两位小数的百分数
        /// </summary>
        public float Next(float scale, int max)
        {
            return this.Next(max) / scale;
        }

        public Fix64 Next(Fix64 scale, int max)
        {
            return (Fix64)this.Next(max) / scale;
        }

        /// <summary>
        /// 按权重选下标，权重全为 0 时返回 -1
        /// </summary>
        public int Select(IList<int> weights)
        {
            int total = 0;
            foreach (int w in weights)
            {
                // Negative weights count as zero, both in this total and in the walk below.
                total += Math.Max(0, w);
            }
            if (total <= 0)
            {
                return -1;
            }
            // Subtracts the weights in turn until the draw goes negative. With {2, 0, 3} the total
            // is 5: a draw of 0 or 1 picks index 0 and a draw of 2..4 picks index 2, so zero
            // weights are never picked.
            int value = this.Next(total);
            for (int i = 0; i < weights.Count; i++)
            {
                value -= Math.Max(0, weights[i]);
                if (value < 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 按权重选下标，权重全为 0 时返回 defaultIndex
        /// </summary>
        public int Select(IList<int> weights, int defaultIndex)
        {
            int index = this.Select(weights);
            return index < 0 ? defaultIndex : index;
        }

        /// <summary>
        /// [min, max] 中的一个整数
        /// </summary>
        public int Select(int min, int max)
        {
            // The upper bound is inclusive: Select(1, 6) calls Next(1, 7).
            return this.Next(min, max + 1);
        }

        /// <summary>
        /// 按 weight(元素, 下标) 给出的权重选一个元素
        /// </summary>
        public T Select<T>(IList<T> items, Func<T, int, int> weight)
        {
            // The weights go into a pooled list that is released right after the draw. An empty or
            // all-zero item list yields default(T).
            List<int> weights = Pools.GetList<int>();
            for (int i = 0; i < items.Count; i++)
            {
                weights.Add(weight(items[i], i));
            }
            int index = this.Select(weights);
            Pools.Release(weights);
            return index < 0 ? default : items[index];
        }

        /// <summary>
        /// 按 weight(元素) 给出的权重选一个元素
        /// </summary>
        public T Select<T>(IList<T> items, Func<T, int> weight)
        {
            // Adapts to the two-argument overload by ignoring the index.
            return this.Select(items, (item, i) => weight(item));
        }

        /// <summary>
        /// 按权重独立选 times 次：{下标: 选中次数}
        /// </summary>
        public Dictionary<int, int> SelectMulti(IList<int> weights, int times)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            for (int i = 0; i < times; i++)
            {
                // Each draw is independent. Indices never drawn are absent from the result, and
                // all-zero weights give an empty dictionary.
                int index = this.Select(weights);
                if (index >= 0)
                {
                    result[index] = result.GetValueOrDefault(index) + 1;
                }
            }
            return result;
        }

        /// <summary>
        /// 按权重选键
        /// </summary>
        public K Select<K>(IDictionary<K, int> weights)
        {
            int total = 0;
            foreach (int w in weights.Values)
            {
                total += Math.Max(0, w);
            }
            if (total <= 0)
            {
                return default;
            }
            int value = this.Next(total);
            // Same walk as the list overload, following the dictionary's enumeration order.
            foreach (KeyValuePair<K, int> pair in weights)
            {
                value -= Math.Max(0, pair.Value);
                if (value < 0)
                {
                    return pair.Key;
                }
            }
            return default;
        }

        /// <summary>
        /// 等概率选一个元素
        /// </summary>
        public T SelectItem<T>(IList<T> items)
        {
            return items == null || items.Count == 0 ? default : items[this.Next(items.Count)];
        }

        /// <summary>
        /// 打乱顺序
        /// </summary>
        public void Disorder<T>(IList<T> items)
        {
            // Fisher–Yates from the end: position i swaps with a random j in 0..i. Lists of 0 or 1
            // items stay untouched.
            for (int i = items.Count - 1; i > 0; i--)
            {
                int j = this.Next(i + 1);
                (items[i], items[j]) = (items[j], items[i]);
            }
        }

        /// <summary>
        /// 从 [0, m) 中不重复地选 n 个
        /// </summary>
        public int[] SelectNFromM(int m, int n)
        {
            // Partial Fisher–Yates: step i swaps a random element from all[i..m-1] into slot i, so
            // the picks are distinct. n is capped at m, so m 5 with n 7 returns all five indices
            // in random order.
            n = Math.Min(n, m);
            int[] all = new int[m];
            for (int i = 0; i < m; i++)
            {
                all[i] = i;
            }
            int[] result = new int[n];
            for (int i = 0; i < n; i++)
            {
                int j = this.Next(i, m);
                (all[i], all[j]) = (all[j], all[i]);
                result[i] = all[i];
            }
            return result;
        }

        public void Dispose()
        {
            // Resets to the fixed odd state 1 rather than zero, so the instance still produces
            // numbers after Dispose.
            this.m_State = 1UL;
        }
    }
}
