/*
 * Reads and writes integer records on a role, keyed by type and sub-type, in two stores with the
 * same interface: Records and DailyRecords. Every setter funnels into Write, which compares with
 * the stored value first, so a write that changes nothing neither stores nor fires the callback.
 * Flag overloads store 1 or 0, counters add to the stored value, max setters only raise it, and
 * removing stores 0. The Get and Has methods read the same stores, and Has means non-zero.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色记录：永久记录（Records）与每日记录（DailyRecords，跨天清空）。
    /// 布尔记录存 1/0；设值后有变化时调用 callback
    /// </summary>
    public static class RoleRecordSystem
    {
        private static bool Write(RecordInfo records, int type, int subType, int value, Action callback)
        {
            // An equal value means no change: nothing is stored, the callback is skipped and false
            // is returned. Example: setting a record that holds 1 to true again returns false.
            if (records.Get(type, subType) == value)
            {
                return false;
            }
            records.Set(type, subType, value);
            // The callback runs after the new value is stored, so it can read that value.
            callback?.Invoke();
            return true;
        }

        public static void SetRecord(this Role self, int type)
        {
            // Marks a flag record with sub-type 0.
            self.SetRecord(type, true);
        }

        public static bool SetRecord(this Role self, int type, bool flag, Action callback = null)
        {
            // Called with a bool, this overload is chosen over the int one and stores 1 or 0.
            return Write(self.Records, type, 0, flag ? 1 : 0, callback);
        }

        public static bool SetRecord(this Role self, int type, int subType, bool flag, Action callback = null)
        {
            return Write(self.Records, type, subType, flag ? 1 : 0, callback);
        }

        public static void SetRecord(this Role self, int type, int value, Action callback = null)
        {
            // Sets an exact value with sub-type 0; the result of Write is dropped.
            Write(self.Records, type, 0, value, callback);
        }

        public static void SetRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            Write(self.Records, type, subType, value, callback);
        }

        /// <summary>
        /// 只在新值更大时写入，返回是否写入
        /// </summary>
        public static bool SetMaxRecord(this Role self, int type, int value, Action callback = null)
        {
            return self.SetMaxRecord(type, 0, value, callback);
        }

        public static bool SetMaxRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            // Short-circuits: a value not above the stored one skips Write. Example: with 5
            // stored, value 3 gives false; value 8 stores 8, fires the callback and returns true.
            return value > self.Records.Get(type, subType) && Write(self.Records, type, subType, value, callback);
        }

        public static void AddRecord(this Role self, int type, int value, Action callback = null)
        {
            self.AddRecord(type, 0, value, callback);
        }

        public static void AddRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            // Reads and then writes the sum; a value of 0 changes nothing and fires no callback,
            // and a negative value lowers the record.
            Write(self.Records, type, subType, self.Records.Get(type, subType) + value, callback);
        }

        public static void RemoveRecord(this Role self, int type, Action callback = null)
        {
            // Clearing a record that is already zero fires no callback.
            Write(self.Records, type, 0, 0, callback);
        }

        public static void RemoveRecord(this Role self, int type, int subType, Action callback = null)
        {
            Write(self.Records, type, subType, 0, callback);
        }

        public static int GetRecord(this Role self, int type)
        {
            // Uses the store's single-argument Get rather than passing sub-type 0.
            return self.Records.Get(type);
        }

        public static int GetRecord(this Role self, int type, int subType)
        {
            return self.Records.Get(type, subType);
        }

        public static bool HasRecord(this Role self, int type)
        {
            // Any non-zero value counts, not only 1.
            return self.Records.Get(type) != 0;
        }

        public static bool HasRecord(this Role self, int type, int subType)
        {
            return self.Records.Get(type, subType) != 0;
        }

        /// <summary>
        /// 导出某类记录中子类型 min..max 的值
        /// </summary>
        public static DData DumpRecord(this Role self, int type, int max, int min)
        {
            // The arguments are passed to Dump in the same max-then-min order.
            return self.Records.Dump(type, max, min);
        }

        #region 每日记录

        public static bool SetDailyRecord(this Role self, int type, bool flag, Action callback = null)
        {
            // Same flag semantics as SetRecord, but in the daily store.
            return Write(self.DailyRecords, type, 0, flag ? 1 : 0, callback);
        }

        public static bool SetDailyRecord(this Role self, int type, int subType, bool flag, Action callback = null)
        {
            return Write(self.DailyRecords, type, subType, flag ? 1 : 0, callback);
        }

        public static void SetDailyRecord(this Role self, int type, int value, Action callback = null)
        {
            Write(self.DailyRecords, type, 0, value, callback);
        }

        public static void SetDailyRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            Write(self.DailyRecords, type, subType, value, callback);
        }

        /// <summary>
        /// Adds 1 by default, unlike AddRecord, which needs a value.
        /// </summary>
        public static void AddDailyRecord(this Role self, int type, int value = 1, Action callback = null)
        {
            self.AddDailyRecord(type, 0, value, callback);
        }

        public static void AddDailyRecord(this Role self, int type, int subType, int value, Action callback = null)
        {
            RecordInfo records = self.DailyRecords;
            // Same read-modify-write as AddRecord, on the daily store.
            Write(records, type, subType, records.Get(type, subType) + value, callback);
        }

        public static void RemoveDailyRecord(this Role self, int type, Action callback = null)
        {
            Write(self.DailyRecords, type, 0, 0, callback);
        }

        public static void RemoveDailyRecord(this Role self, int type, int subType, Action callback = null)
        {
            Write(self.DailyRecords, type, subType, 0, callback);
        }

        public static int GetDailyRecord(this Role self, int type)
        {
            return self.DailyRecords.Get(type);
        }

        public static int GetDailyRecord(this Role self, int type, int subType)
        {
            return self.DailyRecords.Get(type, subType);
        }

        public static bool HasDailyRecord(this Role self, int type)
        {
            return self.DailyRecords.Get(type) != 0;
        }

        public static bool HasDailyRecord(this Role self, int type, int subType)
        {
            return self.DailyRecords.Get(type, subType) != 0;
        }

        #endregion
    }
}
