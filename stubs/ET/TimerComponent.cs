// Stand-in for the ET framework core: timers whose waits complete when the main loop's Update passes their time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    [ObjectSystem]
    public class TimerComponentAwakeSystem : AwakeSystem<TimerComponent>
    {
        public override void Awake(TimerComponent self)
        {
            TimerComponent.Instance = self;
        }
    }

    [ObjectSystem]
    public class TimerComponentUpdateSystem : UpdateSystem<TimerComponent>
    {
        public override void Update(TimerComponent self)
        {
            self.Update();
        }
    }

    public class TimerComponent : Entity
    {
        public static TimerComponent Instance { get; set; }

        private readonly SortedDictionary<long, List<ETTask>> m_Timers = new SortedDictionary<long, List<ETTask>>();

        public static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public ETTask WaitTillAsync(long tillMs)
        {
            ETTask task = ETTask.Create();
            if (tillMs <= NowMs())
            {
                task.SetResult();
                return task;
            }
            if (!this.m_Timers.TryGetValue(tillMs, out List<ETTask> list))
            {
                this.m_Timers[tillMs] = list = new List<ETTask>();
            }
            list.Add(task);
            return task;
        }

        public ETTask WaitAsync(long ms)
        {
            return this.WaitTillAsync(NowMs() + ms);
        }

        public void Update()
        {
            long now = NowMs();
            while (this.m_Timers.Count > 0)
            {
                KeyValuePair<long, List<ETTask>> first = this.m_Timers.First();
                if (first.Key > now)
                {
                    break;
                }
                this.m_Timers.Remove(first.Key);
                foreach (ETTask task in first.Value)
                {
                    task.SetResult();
                }
            }
        }

        protected override void OnDisposed()
        {
            this.m_Timers.Clear();
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
