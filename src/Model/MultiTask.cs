/*
 * Collects tasks that are already running and awaits them one after another in Run, so Run ends
 * once all have ended. Dispose only clears the list.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一起等待的一组任务：Add 加入已开始的任务，Run 等它们全部完成
    /// </summary>
    public class MultiTask : IDisposable
    {
        private readonly List<ETTask> m_Tasks = new List<ETTask>();

        public static MultiTask Create() => new MultiTask();

        public void Add(ETTask task)
        {
            this.m_Tasks.Add(task);
        }

        public async ETTask Run()
        {
            foreach (ETTask task in this.m_Tasks)
            {
                // Tasks are awaited in the order added; if one throws, the loop stops and later
                // tasks are not awaited here.
                await task;
            }
        }

        public void Dispose()
        {
            this.m_Tasks.Clear();
        }
    }
}
