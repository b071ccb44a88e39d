/*
 * Adds a Contains extension for arrays that reports whether a value occurs, via Array.IndexOf.
 */
using System;

namespace ETModel
{
    public static class ListHelper
    {
        public static bool Contains<T>(this T[] self, T value)
        {
            return Array.IndexOf(self, value) >= 0;
        }
    }
}
