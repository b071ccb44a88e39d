/*
 * Gates and dispatches GM commands. Both Send methods look up the named command in
 * CommandComponent's GM registry and run its area or zone half, returning an error DData when the
 * service or command is missing.
 */
using ETModel;

namespace ETHotfix
{
    public static class DebugComponentSystem
    {
        /// <summary>
        /// 本服不开放 GM（设置 OpenGM 未打开）
        /// </summary>
        public static bool UnAvalibleGM(DebugComponent self)
        {
            // A null component counts as unavailable, and so does OpenGM being off in the app
            // settings.
            return self == null || !App.Options.Settings.OpenGM;
        }

        /// <summary>
        /// 在服务 service 所在的区域服执行 GM 命令的区域部分（所有角色在本进程，交给同名命令的 ProcessArea）
        /// </summary>
        public static async ETTask<DData> SendArea(DebugComponent self, int service, string name, DData args)
        {
            // The service is checked before the command, so an unknown service reports
            // Server_Dist_Null even when the name is also wrong.
            PlayServiceConfig config = PlayServiceConfigCategory.Instance.Get(service);
            if (config == null)
            {
                return ResponseUtil.CommonError("Server_Dist_Null");
            }
            if (!CommandComponent.Instance.GMCommands.TryGetValue(name, out object command))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            // The area half receives the resolved service config instead of the service number.
            return await ((IGMCommand)command).ProcessArea(config, args);
        }

        /// <summary>
        /// 在大区服执行 GM 命令的大区部分
        /// </summary>
        public static async ETTask<DData> SendZone(DebugComponent self, string name, DData args)
        {
            if (!CommandComponent.Instance.GMCommands.TryGetValue(name, out object command))
            {
                return ResponseUtil.CommonError("Server_Command_Missing");
            }
            return await ((IGMCommand)command).ProcessZone(args);
        }
    }
}
