/*
 * Wraps two StackExchange.Redis databases, db 0 as USER and db 1 as COMMON, behind one shared
 * connection. Every method reaches Redis through the Db property, which connects on first use and
 * reconnects when the multiplexer reports it is disconnected. Each async method calls the blocking
 * StackExchange API with no await, so the command finishes while the method is still running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StackExchange.Redis;

namespace ETModel
{
    /// <summary>
    /// Redis 库：USER 存玩家相关数据，COMMON 存全服数据；地址读自 Settings.Redis。
    /// 命令同步执行，任务完成时已在主线程上
    /// </summary>
    public class Redis
    {
        public static readonly Redis USER = new Redis(0);

        public static readonly Redis COMMON = new Redis(1);

        /// <summary>
        /// Shared by both instances; USER and COMMON differ only in the database index passed to
        /// GetDatabase.
        /// </summary>
        private static ConnectionMultiplexer s_Connection;

        private readonly int m_Db;

        private Redis(int db)
        {
            this.m_Db = db;
        }

        private IDatabase Db
        {
            get
            {
                if (s_Connection == null || !s_Connection.IsConnected)
                {
                    // Disposes a dropped connection before replacing it. Connect blocks while it
                    // connects to the address in App.Options.Settings.Redis.
                    s_Connection?.Dispose();
                    s_Connection = ConnectionMultiplexer.Connect(App.Options.Settings.Redis);
                }
                return s_Connection.GetDatabase(this.m_Db);
            }
        }

        public async ETTask<string> GetHashAsync(string key, string field)
        {
            return this.Db.HashGet(key, field);
        }

        public async ETTask<bool> SetHashAsync(string key, string field, string value)
        {
            // Returns true whether the field was new or overwritten. Unlike SafeSetHashAsync,
            // exceptions reach the caller.
            this.Db.HashSet(key, field, value);
            return true;
        }

        /// <summary>
        /// 写入，出错时只记日志
        /// </summary>
        public async ETTask<bool> SafeSetHashAsync(string key, string field, string value)
        {
            try
            {
                this.Db.HashSet(key, field, value);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return false;
            }
        }

        public async ETTask<bool> SetHashIfNotExistsAsync(string key, string field, string value)
        {
            // When.NotExists makes this return false and keep the old value if the field already
            // exists.
            return this.Db.HashSet(key, field, value, When.NotExists);
        }

        public async ETTask<Dictionary<string, string>> GetHashAllAsync(string key)
        {
            // A missing key gives an empty dictionary.
            return this.Db.HashGetAll(key).ToDictionary(e => (string)e.Name, e => (string)e.Value);
        }

        /// <summary>
        /// 多个字段的值，跳过不存在的字段
        /// </summary>
        public async ETTask<List<string>> GetMultiHashAsync(string key, string[] fields)
        {
            RedisValue[] values = this.Db.HashGet(key, fields.Select(f => (RedisValue)f).ToArray());
            // Missing fields are dropped, so the result can be shorter than fields and positions
            // no longer match the requested names.
            return values.Where(v => v.HasValue).Select(v => (string)v).ToList();
        }

        public async ETTask<bool> RemoveHashAsync(string key, string field)
        {
            return this.Db.HashDelete(key, field);
        }

        public async ETTask<long> RemoveMultiHashAsync(string key, string[] fields)
        {
            // Returns how many of the given fields existed and were removed.
            return this.Db.HashDelete(key, fields.Select(f => (RedisValue)f).ToArray());
        }

        public async ETTask<bool> RemoveKeyAsync(string key)
        {
            return this.Db.KeyDelete(key);
        }

        /// <summary>
        /// 整个哈希读成 DData（字段 → 值）
        /// </summary>
        public async ETTask<DData> LoadDDataAsync(string key)
        {
            DData data = new DData();
            foreach (HashEntry e in this.Db.HashGetAll(key))
            {
                // Each hash field becomes a DData entry whose value is a string. A missing key
                // yields an empty DData.
                data[e.Name] = (string)e.Value;
            }
            return data;
        }
    }
}
