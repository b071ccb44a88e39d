/*
 * Drives the fixed-step battle clock. Each Tick advances 200 ms and one frame, runs every due
 * timer, then raises BattleFrameUpdate. All timers sit in one list as absolute millisecond times,
 * each stamped with a rising order number so that ties run in the order they were added. Delay and
 * Repeat take absolute times, while WaitAsync turns a relative wait into one.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗帧计时：每帧 0.2 秒。Delay 在给定的战斗时间（毫秒）后执行，Repeat 从给定时间起按间隔执行若干次，WaitAsync 等待若干毫秒
    /// </summary>
    public class BattleFrameTimerComponent
    {
        public const long FrameMS = 200;

        public event Action BattleFrameUpdate;

        public long FixedMSTime { get; private set; }

        public Fix64 FixedTime => (Fix64)this.FixedMSTime / 1000;

        public int Frame { get; private set; }

        /// <summary>
        /// Each entry is (due time, insertion order, callback). The list is unsorted, so Tick
        /// searches all of it on every pass.
        /// </summary>
        private readonly List<(long, long, Action)> m_Timers = new List<(long, long, Action)>();

        private long m_Order;

        private void Add(long time, Action action)
        {
            this.m_Timers.Add((time, ++this.m_Order, action));
        }

        public void Delay(long time, Action action)
        {
            this.Add(time, action);
        }

        public void Repeat(long start, long interval, int count, Action action)
        {
            // A start already in the past is moved to now. For example, start 0, interval 500 and
            // count 3 at 1000 ms queue timers at 1000, 1500 and 2000.
            long time = Math.Max(start, this.FixedMSTime);
            for (int i = 0; i < count; i++)
            {
                this.Add(time + interval * i, action);
            }
        }

        public ETTask WaitAsync(long ms)
        {
            ETTask task = ETTask.Create();
            // Zero or negative waits complete at once instead of waiting for a frame.
            if (ms <= 0)
            {
                task.SetResult();
                return task;
            }
            this.Add(this.FixedMSTime + ms, task.SetResult);
            return task;
        }

        /// <summary>
        /// 前进一帧：执行到时的计时（按时间、加入顺序），再通知帧更新
        /// </summary>
        public void Tick()
        {
            this.FixedMSTime += FrameMS;
            ++this.Frame;
            // The list is rescanned after each callback, so a timer added by a callback that is
            // already due also runs in this tick.
            while (true)
            {
                int index = -1;
                for (int i = 0; i < this.m_Timers.Count; i++)
                {
                    (long time, long order, Action _) = this.m_Timers[i];
                    if (time <= this.FixedMSTime && (index < 0 || time < this.m_Timers[index].Item1 || time == this.m_Timers[index].Item1 && order < this.m_Timers[index].Item2))
                    {
                        index = i;
                    }
                }
                if (index < 0)
                {
                    break;
                }
                Action action = this.m_Timers[index].Item3;
                // The entry is removed before it is invoked, so it never runs twice, even if the
                // callback changes or clears the list.
                this.m_Timers.RemoveAt(index);
                action();
            }
            this.BattleFrameUpdate?.Invoke();
        }

        public void Clear()
        {
            this.m_Timers.Clear();
            // Also drops every frame-update subscriber.
            this.BattleFrameUpdate = null;
        }
    }
}
