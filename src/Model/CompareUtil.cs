using System;

namespace ETModel
{
    public static class CompareUtil
    {
        /// <summary>
        /// 两个按位组合的枚举值是否有共同的位（与参数顺序无关）
        /// </summary>
        public static bool Is<T>(T a, T b) where T : struct, Enum
        {
            return (Convert.ToInt64(a) & Convert.ToInt64(b)) != 0;
        }
    }
}
