/*
 * Counts holders of a shared resource. Retain adds to the count, Release subtracts one, and the
 * action set by SetZeroAction runs when the count falls from 1 to 0.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 引用计数：计数归零时执行回调
    /// </summary>
    public class RefCounter : Pool<RefCounter>
    {
        public int RefCount { get; private set; }

        private Action m_ZeroAction;

        public void Retain(int count = 1)
        {
            this.RefCount += count;
        }

        public void SetZeroAction(Action action)
        {
            this.m_ZeroAction = action;
        }

        public void Release()
        {
            if (this.RefCount <= 0)
            {
                // Release at zero is ignored, so extra calls cannot push the count negative or
                // rerun the action.
                return;
            }
            this.RefCount--;
            if (this.RefCount == 0)
            {
                Action action = this.m_ZeroAction;
                // The action is cleared before it runs, so it fires at most once. Counting up
                // again later needs a new SetZeroAction.
                this.m_ZeroAction = null;
                action?.Invoke();
            }
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            // Resets the count and drops the action without running it before base.Dispose.
            this.RefCount = 0;
            this.m_ZeroAction = null;
            base.Dispose();
        }
    }
}
