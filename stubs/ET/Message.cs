// Stand-in for the ET framework core: message interfaces, error codes and the RPC exception.
using System;

namespace ETModel
{
    public interface IMessage
    {
    }

    public interface IRequest : IMessage
    {
    }

    public interface IResponse : IMessage
    {
        int Error { get; set; }

        string Message { get; set; }
    }

    public static class ErrorCode
    {
        public const int ERR_Success = 0;

        /// <summary>Errors up to this value are transport failures (nobody answered).</summary>
        public const int ERR_NotFoundHandler = 100001;

        public const int ERR_RpcFail = 102001;
    }

    public class RpcException : Exception
    {
        public int Error { get; }

        public RpcException(int error, string message) : base($"Error: {error} {message}")
        {
            this.Error = error;
        }
    }
}
