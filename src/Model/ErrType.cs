/*
 * Extension helpers that read the shared error and message keys from a reply DData.
 */
namespace ETModel
{
    /// <summary>
    /// 回复的错误类型：回复里 "err" 为 0（或没有）即成功
    /// </summary>
    public static class ErrType
    {
        public const string ErrKey = "err";
        public const string MsgKey = "msg";

        public const int Success = 0;
        public const int CommonError = 1;

        public static bool IsSuccess(this DData data)
        {
            // A null reply is never a success, whatever it would have carried.
            return data != null && data.QueryInt(ErrKey) == Success;
        }

        /// <summary>
        /// 错误回复的错误键（msg）
        /// </summary>
        public static string GetErrorDesc(this DData data)
        {
            // Yields null when the reply itself is null.
            return data?.QueryString(MsgKey);
        }
    }
}
