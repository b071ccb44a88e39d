/*
 * Shuffles a list through the shared random helper's Disorder.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class ListExtension
    {
        /// <summary>
        /// 打乱顺序
        /// </summary>
        public static void SortRandom<T>(this List<T> self)
        {
            RandomX.I.Disorder(self);
        }
    }
}
