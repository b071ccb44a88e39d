// Stand-in for the ET framework core: process-unique ids for entities and instances.
using System;
using System.Threading;

namespace ETModel
{
    public static class IdGenerater
    {
        /// <summary>
        /// The app id that every generated id carries in its top 16 bits.
        /// </summary>
        public static int AppId { get; set; }

        private static long s_Value = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1600000000L) << 16;
        private static long s_InstanceValue;

        public static long GenerateId()
        {
            return ((long)AppId << 48) | (Interlocked.Increment(ref s_Value) & 0xFFFFFFFFFFFFL);
        }

        public static long GenerateInstanceId()
        {
            return Interlocked.Increment(ref s_InstanceValue);
        }
    }
}
