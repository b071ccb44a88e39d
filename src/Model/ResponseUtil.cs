/*
 * Builds reply DData. Success is an empty DData, and the error forms set ErrKey to CommonError,
 * adding MsgKey when a key is given.
 */
namespace ETModel
{
    /// <summary>
    /// 构造回复
    /// </summary>
    public static class ResponseUtil
    {
        /// <summary>
        /// A property, so each access creates a new DData and callers can add fields without
        /// affecting other replies.
        /// </summary>
        public static DData Success => new DData();

        public static ETTask<DData> SuccessTask()
        {
            return ETTask<DData>.FromResult(Success);
        }

        public static DData CommonError()
        {
            return new DData(ErrType.ErrKey, ErrType.CommonError);
        }

        public static DData CommonError(this string key)
        {
            return new DData(ErrType.ErrKey, ErrType.CommonError, ErrType.MsgKey, key);
        }

        /// <summary>
        /// The generic form returns a DData subtype carrying the same two error fields.
        /// </summary>
        public static T CommonError<T>(string key) where T : DData, new()
        {
            T data = new T();
            data.Set(ErrType.ErrKey, ErrType.CommonError);
            data.Set(ErrType.MsgKey, key);
            return data;
        }
    }
}
