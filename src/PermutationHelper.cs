/*
 * Enumerates all permutations and all order-keeping combinations of an int array by backtracking,
 * collecting each result as a new array.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 排列与组合
    /// </summary>
    public static class PermutationHelper
    {
        /// <summary>
        /// 数组元素的全部排列
        /// </summary>
        public static List<int[]> GetAllPermutation(int[] arr)
        {
            List<int[]> result = new List<int[]>();
            // Works on a clone, so the caller's array is left unchanged. n elements give n!
            // results, with repeats kept, so {1,1} gives two equal arrays.
            Permute(0, (int[])arr.Clone(), result);
            return result;
        }

        private static void Permute(int index, int[] current, List<int[]> result)
        {
            if (index >= current.Length)
            {
                // Each finished arrangement is cloned because current keeps being swapped after
                // this point.
                result.Add((int[])current.Clone());
                return;
            }
            for (int i = index; i < current.Length; i++)
            {
                (current[index], current[i]) = (current[i], current[index]);
                Permute(index + 1, current, result);
                (current[index], current[i]) = (current[i], current[index]);
            }
        }

        /// <summary>
        /// 从数组中取 count 个元素的全部组合（保持原顺序）
        /// </summary>
        public static List<int[]> GetCombination(int[] arr, int count)
        {
            List<int[]> result = new List<int[]>();
            Combine(arr, 0, new List<int>(), count, result);
            return result;
        }

        private static void Combine(int[] arr, int start, List<int> current, int count, List<int[]> result)
        {
            // Picks only after the last chosen index, so order is kept; {1,2,3} with count 2 gives
            // {1,2}, {1,3} and {2,3}. A count of 0 yields one empty array, and a count above the
            // length yields none.
            if (current.Count == count)
            {
                result.Add(current.ToArray());
                return;
            }
            for (int i = start; i < arr.Length; i++)
            {
                current.Add(arr[i]);
                Combine(arr, i + 1, current, count, result);
                current.RemoveAt(current.Count - 1);
            }
        }
    }
}
