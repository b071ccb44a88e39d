namespace ETModel
{
    /// <summary>
    /// 异步事件的参数
    /// </summary>
    public static class AsyncEvent
    {
        /// <summary>
        /// 角色进入世界（登录）
        /// </summary>
        public struct EnterWorld
        {
            public Role Role;
        }

        /// <summary>
        /// 角色离开世界（登出）
        /// </summary>
        public struct LeaveWorld
        {
            public Role Role;
        }
    }
}
