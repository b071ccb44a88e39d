/*
 * Caches one instance per type and id in a static dictionary, so repeated Create calls return the
 * same object for the life of the process.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩法的存档数据：按类型与编号取回，第一次时新建；本进程内保存
    /// </summary>
    public static class GameplayDomain
    {
        private static readonly Dictionary<(Type, int), object> s_Domains = new Dictionary<(Type, int), object>();

        public static async ETTask<T> Create<T>(int id) where T : class, new()
        {
            // The method never awaits; the instance is built with new T() on the first request.
            if (!s_Domains.TryGetValue((typeof(T), id), out object domain))
            {
                s_Domains[(typeof(T), id)] = domain = new T();
            }
            return (T)domain;
        }
    }
}
