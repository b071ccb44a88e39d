/*
 * Gives each subclass type its own static stack of reusable instances: Take pops one or constructs
 * a new one, and Dispose pushes it back. m_InPool marks the instances that sit in the stack, so a
 * second Dispose is ignored. The lock lets Take and Dispose run on several threads.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 可回收对象：Take 取出，Dispose 放回池中
    /// </summary>
    public abstract class Pool<T> : IDisposable where T : Pool<T>, new()
    {
        /// <summary>
        /// One stack per closed type T, since a generic class's static field exists once for each
        /// type argument.
        /// </summary>
        private static readonly Stack<T> s_Pool = new Stack<T>();

        private bool m_InPool;

        /// <summary>
        /// 取一个对象；fresh 为 true 时总是新建，不用回收的对象
        /// </summary>
        public static T Take(bool fresh = false)
        {
            lock (s_Pool)
            {
                if (!fresh && s_Pool.Count > 0)
                {
                    T item = s_Pool.Pop();
                    item.m_InPool = false;
                    return item;
                }
            }
            // Constructed outside the lock when fresh is asked for or the stack is empty.
            return new T();
        }

        /// <summary>
        /// True while the object sits in the pool, from Dispose until the next Take.
        /// </summary>
        public bool IsDisposed => this.m_InPool;

        public virtual void Dispose()
        {
            if (this.m_InPool)
            {
                return;
            }
            // The flag is set before the push, so a repeated Dispose returns early and the object
            // is never stacked twice.
            this.m_InPool = true;
            lock (s_Pool)
            {
                s_Pool.Push((T)this);
            }
        }
    }
}
