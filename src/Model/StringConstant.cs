/*
 * Groups fixed reply strings; Errors holds the error keys as constants.
 */
namespace ETModel
{
    /// <summary>
    /// 常用的回复字符串
    /// </summary>
    public static class StringConstant
    {
        /// <summary>
        /// 错误键
        /// </summary>
        public static class Errors
        {
            /// <summary>
            /// Changing a value changes the key sent in replies.
            /// </summary>
            public const string ACTIVITY_OVER = "Activity_Over";
            public const string ACTIVITY_BONUSED = "Activity_Bonused";
            public const string DATA_ERROR = "Data_Error";
            public const string NOTENOUGH_DIAMOND = "NotEnough_Diamond";
        }
    }
}
