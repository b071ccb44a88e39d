/*
 * Runs a repeating schedule of states on game time in seconds. Each node gives an offset from the
 * period start and a state; the timer waits for each node in turn and calls the handler after
 * updating State and StartTime. Configure with Create, SetTime, optional SetInterval, AddNode in
 * ascending offset order and SetHandler, then call Start once. RunAsync finds the current period,
 * may re-enter the latest passed state, and loops until the nodes run out with no interval, the
 * end time is reached, or Dispose is called.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 链式定时器：从起始时间起按节点（相对秒数, 状态）依次进入各状态并调用处理函数，
    /// 设了周期时每个周期重复一遍（游戏时间，秒）
    /// </summary>
    public class ChainTimer : IDisposable
    {
        /// <summary>
        /// Kept in insertion order; RunAsync assumes offsets ascend when it searches for the next
        /// node and walks the list.
        /// </summary>
        private readonly List<(int offset, int state)> m_Nodes = new List<(int, int)>();
        private string m_Name;
        private long m_StartTime;
        private long m_EndTime;
        /// <summary>
        /// Period length in seconds; 0 means the nodes run in a single pass.
        /// </summary>
        private int m_Interval;
        private bool m_Debug;
        private bool m_SkipNode;
        /// <summary>
        /// Set by Dispose and checked between waits; a wait already in progress is not cancelled,
        /// but its node is then skipped.
        /// </summary>
        private bool m_Disposed;
        private Func<ChainTimer, ETTask> m_Handler;

        /// <summary>
        /// 当前状态（最近到达的节点）
        /// </summary>
        public int State { get; private set; }

        /// <summary>
        /// 当前周期的起始时间
        /// </summary>
        public long StartTime { get; private set; }

        public bool IsGreaterOrEqual(int state) => this.State >= state;

        public string StartTimeDesc => DateMgr.Game.GetTimeDesc(this.StartTime);

        /// <summary>
        /// 本周期进入某状态的时间
        /// </summary>
        public long GetStateTime(int state) => this.StartTime + this.m_Nodes.Find(n => n.state == state).offset;

        public static ChainTimer Create(string name)
        {
            return new ChainTimer { m_Name = name };
        }

        /// <summary>
        /// 起始时间与结束时间（0 为不结束）
        /// </summary>
        public ChainTimer SetTime(long startTime, long endTime)
        {
            this.m_StartTime = startTime;
            this.m_EndTime = endTime;
            return this;
        }

        public ChainTimer SetInterval(int count, TimeUnitType unit)
        {
            // count times the unit's numeric value, e.g. count 2 with a unit whose value is 3600
            // gives 7200.
            this.m_Interval = count * (int)unit;
            return this;
        }

        /// <summary>
        /// 输出状态变化日志
        /// </summary>
        public ChainTimer ConfigDebug(bool debug)
        {
            this.m_Debug = debug;
            return this;
        }

        /// <summary>
        /// 启动时跳过已过去的节点（否则先进入最近一个已过去节点的状态）
        /// </summary>
        public ChainTimer ConfigSkipNode(bool skip)
        {
            this.m_SkipNode = skip;
            return this;
        }

        /// <summary>
        /// 节点：周期起始后 offset 秒进入 state；按时间顺序添加
        /// </summary>
        public ChainTimer AddNode(int offset, int state)
        {
            this.m_Nodes.Add((offset, state));
            return this;
        }

        public ChainTimer SetHandler(Action<ChainTimer> handler)
        {
            this.m_Handler = timer =>
            {
                // The synchronous handler is wrapped so both overloads share the same awaited path
                // in Enter.
                handler(timer);
                return ETTask.CompletedTask;
            };
            return this;
        }

        public ChainTimer SetHandler(Func<ChainTimer, ETTask> handler)
        {
            this.m_Handler = handler;
            return this;
        }

        public void Start()
        {
            // With doneState 0, no nodes count as already handled.
            this.RunAsync(0, 0).Coroutine();
        }

        /// <summary>
        /// 接着保存的进度启动：version 为本周期的起始时间时，state 及之前的节点已处理过，不再进入
        /// </summary>
        public void Start(long version, int state)
        {
            this.RunAsync(version, state).Coroutine();
        }

        private async ETVoid RunAsync(long version, int doneState)
        {
            // With no nodes there is nothing to schedule and the timer never runs.
            if (this.m_Nodes.Count == 0)
            {
                return;
            }
            long now = DateMgr.Game.Now;
            long period = this.m_StartTime;
            // Moves to the start of the period that contains now, e.g. start 1000, interval 600,
            // now 2500 gives 1000 + 2×600 = 2200.
            if (this.m_Interval > 0 && now > period)
            {
                period += (now - period) / this.m_Interval * this.m_Interval;
            }
            // Finds the first node still ahead in this period; -1 becomes Count, meaning every
            // node of this period has passed.
            int index = this.m_Nodes.FindIndex(n => period + n.offset > now);
            if (index < 0)
            {
                index = this.m_Nodes.Count;
            }
            // When resuming and the saved version is this period, nodes up to and including
            // doneState count as handled; an unknown state gives -1 + 1 = 0.
            int done = version == period && doneState > 0 ? this.m_Nodes.FindIndex(n => n.state == doneState) + 1 : 0;
            // Without SkipNode, the latest passed node is entered at once unless it is already
            // done; e.g. nodes at 0, 300 and 500 with now at period + 350 give index 2 and enter
            // the state at 300.
            if (!this.m_SkipNode && index > done)
            {
                await this.Enter(period, this.m_Nodes[index - 1].state);
            }
            // Continues from the later of the first future node and the first node not yet done.
            index = Math.Max(index, done);
            while (!this.m_Disposed)
            {
                if (index >= this.m_Nodes.Count)
                {
                    // Without an interval, the timer ends after the last node.
                    if (this.m_Interval <= 0)
                    {
                        return;
                    }
                    // Wraps to the first node of the next period.
                    period += this.m_Interval;
                    index = 0;
                }
                (int offset, int state) = this.m_Nodes[index++];
                long at = period + offset;
                // A node at or after the end time is never entered, and the loop ends there.
                if (this.m_EndTime > 0 && at >= this.m_EndTime)
                {
                    return;
                }
                // Converts seconds to milliseconds; a node time already past gives a zero or
                // negative delay.
                await TimerComponent.Instance.WaitAsync((at - DateMgr.Game.Now) * 1000);
                // A Dispose during the wait stops this node from firing.
                if (!this.m_Disposed)
                {
                    await this.Enter(period, state);
                }
            }
        }

        private async ETTask Enter(long period, int state)
        {
            // State and StartTime are set before the handler runs, so the handler sees the new
            // values.
            this.StartTime = period;
            this.State = state;
            if (this.m_Debug)
            {
                Log.Debug($"[{this.m_Name}] 进入状态 {state}（周期起始 {DateMgr.Game.GetTimeDesc(period)}）");
            }
            // A failing handler is logged and the schedule keeps going.
            try
            {
                await this.m_Handler(this);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        public void Dispose()
        {
            // Only sets the flag; the loop stops at its next check.
            this.m_Disposed = true;
        }
    }
}
