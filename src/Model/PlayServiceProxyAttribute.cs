/*
 * Attribute that may be placed on a class several times, each instance naming a server app type
 * and a play service id.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 标记玩法服务代理：服务所在的服务器角色与服务编号；一个类可以担任多个服务
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PlayServiceProxyAttribute : Attribute
    {
        public AppType AppType { get; }

        public int Id { get; }

        public PlayServiceProxyAttribute(AppType appType, int id)
        {
            this.AppType = appType;
            this.Id = id;
        }

        /// <summary>
        /// Lets a PlayServiceId be passed directly and stores its int value, so AreaGodFall is kept
        /// as 51.
        /// </summary>
        public PlayServiceProxyAttribute(AppType appType, PlayServiceId id) : this(appType, (int)id)
        {
        }
    }
}
