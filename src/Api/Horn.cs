using ETModel;

namespace ETHotfix.Api
{
    /// <summary>
    /// 跑马灯：发给本区组、区域服上的各区组或整个大区；本进程的区域与大区只有本区组，都发给本服在线玩家
    /// </summary>
    public static class Horn
    {
        /// <summary>
        /// All three scopes call ServerHorn with a null second argument, so only type and args
        /// shape the message.
        /// </summary>
        public static void SendDist(HornType type, params object[] args)
            => PlayerComponent.Instance.ServerHorn(type, null, args);

        public static void SendArea(HornType type, params object[] args)
            => PlayerComponent.Instance.ServerHorn(type, null, args);

        public static void SendZone(HornType type, params object[] args)
            => PlayerComponent.Instance.ServerHorn(type, null, args);
    }
}
