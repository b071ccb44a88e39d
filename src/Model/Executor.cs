/*
 * Runs asynchronous jobs one after another through the single shared instance by chaining each
 * call onto the task of the call before it.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 依次执行：后提交的任务等前一个结束后才开始
    /// </summary>
    public class Executor
    {
        public static readonly Executor I = new Executor();

        private ETTask m_Tail;

        public async ETTask Wait(Func<ETTask> func, string name)
        {
            ETTask previous = this.m_Tail;
            ETTask current = ETTask.Create();
            // The tail is swapped before any await, so a call made while this one is still waiting
            // queues behind it.
            this.m_Tail = current;
            try
            {
                if (previous != null && !previous.IsCompleted)
                {
                    await previous;
                }
                await func();
            }
            finally
            {
                // Completing in finally releases the next waiter even when func throws.
                current.SetResult();
            }
        }
    }
}
