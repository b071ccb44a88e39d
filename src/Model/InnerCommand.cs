/*
 * Routes commands between servers by number. A static constructor hooks both the request and the
 * one-way message types into Session, and Handle looks up the registered delegate. Send and Post
 * turn args into bytes for the wire, and replies come back as DData bytes inside InnerResponse.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 服务器间命令：接收方按命令号登记处理函数，发送方经 Session 送达
    /// </summary>
    public static class InnerCommand
    {
        private static readonly Dictionary<ushort, Func<DData, ETTask<DData>>> s_Handlers = new Dictionary<ushort, Func<DData, ETTask<DData>>>();

        /// <summary>
        /// The static constructor runs before the class is first used, so the Session hooks are in
        /// place by the first Register, Handle, Send or Post call.
        /// </summary>
        static InnerCommand()
        {
            Session.Register<InnerCommandRequest>(async (session, request) =>
                new InnerResponse { Data = (await Handle(request.Command, DData.FromBytes(request.Data))).ToBytes() });
            Session.Register<InnerCommandMessage>(async (session, message) =>
            {
                await Handle(message.Command, DData.FromBytes(message.Data));
                // One-way messages produce no reply, so the handler's result is dropped.
                return null;
            });
        }

        public static void Register(ushort command, Func<DData, ETTask<DData>> handler)
        {
            // The indexer replaces any earlier handler for the same number instead of throwing.
            s_Handlers[command] = handler;
        }

        /// <summary>
        /// 在本进程执行一条命令
        /// </summary>
        public static async ETTask<DData> Handle(ushort command, DData args)
        {
            if (!s_Handlers.TryGetValue(command, out Func<DData, ETTask<DData>> handler))
            {
                // An unknown command gives a common error reply instead of throwing, so a remote
                // caller still receives a response.
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            return await handler(args);
        }

        public static async ETTask<DData> Send(Session session, ushort command, DData args)
        {
            IResponse response = await session.Call(new InnerCommandRequest { Command = command, Data = args.ToBytes() });
            // The reply is cast to InnerResponse; any other response type throws
            // InvalidCastException here.
            return DData.FromBytes(((InnerResponse)response).Data);
        }

        public static void Post(Session session, ushort command, DData args)
        {
            // Sends without waiting for a reply; the receiving side runs Handle and drops its
            // result.
            session.Send(new InnerCommandMessage { Command = command, Data = args.ToBytes() });
        }
    }
}
