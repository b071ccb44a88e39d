using System;

namespace ETModel
{
    /// <summary>
    /// 位标志的比较
    /// </summary>
    public static class CompareUtil
    {
        /// <summary>
        /// 两个标志值有共同的位
        /// </summary>
        public static bool Is<T>(this T self, T flag) where T : struct, Enum
        {
            return (Convert.ToInt64(self) & Convert.ToInt64(flag)) != 0;
        }
    }
}
