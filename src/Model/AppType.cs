/*
 * Server roles as bit flags so one value can combine roles; Is returns true when two values share
 * any role, so AllServer.Is(Zone) is true.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 服务器角色；一个进程可以同时担任多个角色
    /// </summary>
    [Flags]
    public enum AppType
    {
        None = 0,
        Login = 1,
        Role = 1 << 1,
        Area = 1 << 2,
        Zone = 1 << 3,
        Dist = 1 << 4,
        Battle = 1 << 5,

        AllServer = Login | Role | Area | Zone | Dist | Battle,
    }

    public static class AppTypeHelper
    {
        public static bool Is(this AppType a, AppType b)
        {
            return (a & b) != 0;
        }
    }
}
