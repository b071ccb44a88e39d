/*
 * Groups shared constants: an enum of feature-unlock ids and a Define class of fixed values.
 */
namespace ETModel
{
    public static class Constant
    {
        /// <summary>
        /// 系统开放（功能解锁 id）
        /// </summary>
        public enum SystemOpen
        {
            DiamondAdventure = 97,
        }

        public static class Define
        {
            /// <summary>
            /// Seconds in a day: 24 × 60 × 60 = 86400.
            /// </summary>
            public const int SecondsOfDay = 86400;
        }
    }
}
