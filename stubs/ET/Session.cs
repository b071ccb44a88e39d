// Stand-in for the ET framework core: a session to another server. All server roles run in this
// process, so a session hands each message to the handler registered for its type instead of a socket.
using System;
using System.Collections.Generic;

namespace ETModel
{
    public class Session
    {
        private static readonly Dictionary<Type, Func<Session, IMessage, ETTask<IResponse>>> s_Handlers = new Dictionary<Type, Func<Session, IMessage, ETTask<IResponse>>>();

        /// <summary>
        /// Registers the receiving side of a message type.
        /// </summary>
        public static void Register<T>(Func<Session, T, ETTask<IResponse>> handler) where T : IMessage
        {
            s_Handlers[typeof(T)] = (session, message) => handler(session, (T)message);
        }

        public string Address { get; }

        public Session(string address)
        {
            this.Address = address;
        }

        public async ETTask<IResponse> Call(IRequest request)
        {
            if (!s_Handlers.TryGetValue(request.GetType(), out Func<Session, IMessage, ETTask<IResponse>> handler))
            {
                throw new RpcException(ErrorCode.ERR_NotFoundHandler, $"{this.Address} has no handler for {request.GetType().Name}");
            }
            IResponse response = await handler(this, request);
            if (response == null)
            {
                throw new RpcException(ErrorCode.ERR_RpcFail, $"{this.Address} gave no response to {request.GetType().Name}");
            }
            return response;
        }

        public void Send(IMessage message)
        {
            if (!s_Handlers.TryGetValue(message.GetType(), out Func<Session, IMessage, ETTask<IResponse>> handler))
            {
                Log.Error($"{this.Address} has no handler for {message.GetType().Name}");
                return;
            }
            handler(this, message).Coroutine();
        }
    }
}
