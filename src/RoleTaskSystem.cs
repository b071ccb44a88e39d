/*
 * Accumulates task progress on the role's TaskInfo in DData maps keyed by the type or id as a
 * string. Changes to the main records mark Tasks dirty and publish TaskProg with the change in
 * progress, so listeners get deltas rather than totals. The weekly, daily, append-bonus and
 * main-task maps are updated without an event.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 任务进度：按任务类型累积在角色上，并发出 TaskProg 事件给关心进度的系统（如主题活动）
    /// </summary>
    public static class RoleTaskSystem
    {
        private static DData Records(TaskInfo tasks)
        {
            // Creates the map on first write, so readers must handle a null map.
            DData records = tasks.Records;
            if (records == null)
            {
                tasks.Records = records = new DData();
            }
            return records;
        }

        public static int GetTaskRecord(this Role self, int type)
        {
            // A missing map reads as 0 and is not created.
            return self.Tasks.Records?.QueryInt(type.ToString()) ?? 0;
        }

        public static void AddTaskRecord(this Role self, int type, int value = 1)
        {
            // A zero change skips both the write and the event; negative values are passed
            // through.
            if (value == 0)
            {
                return;
            }
            Records(self.Tasks).AddInt(type.ToString(), value);
            self.Tasks.SetDirty();
            Game.EventSystem.Publish(EventIdType.TaskProg, self, type, value);
        }

        /// <summary>
        /// 进度为达到过的最大值的任务（如强化到的最高等级）
        /// </summary>
        public static void SetTaskMaxRecord(this Role self, int type, int value)
        {
            int old = self.GetTaskRecord(type);
            if (value <= old)
            {
                return;
            }
            Records(self.Tasks).SetInt(type.ToString(), value);
            self.Tasks.SetDirty();
            // The event carries the increase, not the new value. Example: old 3 and new 7
            // publishes 4.
            Game.EventSystem.Publish(EventIdType.TaskProg, self, type, value - old);
        }

        /// <summary>
        /// 进度由当前状态决定的任务（如已穿戴的装备）：通知关心它的系统重新计算
        /// </summary>
        public static void RefreshTaskProg(this Role self, int type)
        {
            // A change of 0 tells listeners to recompute from the current state.
            Game.EventSystem.Publish(EventIdType.TaskProg, self, type, 0);
        }

        /// <summary>
        /// 每日任务的进度（跨天清空）
        /// </summary>
        public static void AddDailyTaskProg(this Role self, int type, int value)
        {
            // A newly created map is assigned back, so the first progress is kept.
            DData tasks = self.Daily.Tasks ?? new DData();
            tasks.AddInt(type.ToString(), value);
            self.Daily.Tasks = tasks;
        }

        /// <summary>
        /// 每周任务的进度（每周一清空）
        /// </summary>
        public static void AddWeeklyTaskProg(this Role self, int id, int value)
        {
            // Walks back from today's start to the first day of the week. Example: with
            // GetDayOfWeek 3, two days of seconds are subtracted.
            int weekStart = DateMgr.Game.GetDayStartTime() - (DateMgr.Game.GetDayOfWeek() - 1) * DateMgr.Game.SecondADay;
            // A stored week start that differs means a new week, so the map restarts empty.
            if (self.Tasks.WeekTime != weekStart || self.Tasks.Weekly == null)
            {
                self.Tasks.WeekTime = weekStart;
                self.Tasks.Weekly = new DData();
            }
            self.Tasks.Weekly.AddInt(id.ToString(), value);
            self.Tasks.SetDirty();
        }

        /// <summary>
        /// 追加奖励的条件值（如 3 为堡垒等级）：记下达到过的最大值
        /// </summary>
        public static void UpdateTaskAppendBonus(this Role self, int type, int value)
        {
            DData append = self.Tasks.AppendBonus ?? new DData();
            // The map is assigned back only when the value rises.
            if (value > append.QueryInt(type.ToString()))
            {
                append.SetInt(type.ToString(), value);
                self.Tasks.AppendBonus = append;
            }
        }

        public static void SetTaskRecord(this Role self, int type, int value)
        {
            // Overwrites the value and publishes no event.
            Records(self.Tasks).SetInt(type.ToString(), value);
            self.Tasks.SetDirty();
        }

        /// <summary>
        /// 主线任务的等级
        /// </summary>
        public static void SetTaskLevel(this TaskInfo self, int id, int level)
        {
            DData tasks = self.MainTasks ?? new DData();
            tasks.SetInt(id.ToString(), level);
            self.MainTasks = tasks;
        }
    }
}
