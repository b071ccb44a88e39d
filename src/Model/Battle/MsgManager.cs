/*
 * Per-battle message bus. Handlers are stored per name and called by reflection with the published
 * arguments. They are never removed one by one, only all at once by Clear.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 一场战斗内的消息：按名字订阅与发布
    /// </summary>
    public class MsgManager
    {
        private readonly Dictionary<string, List<Delegate>> m_Handlers = new Dictionary<string, List<Delegate>>();

        public void Subscribe(string name, Delegate handler)
        {
            if (!this.m_Handlers.TryGetValue(name, out List<Delegate> list))
            {
                // No duplicate check: a handler added twice is called twice.
                this.m_Handlers[name] = list = new List<Delegate>();
            }
            list.Add(handler);
        }

        private void Invoke(string name, params object[] args)
        {
            if (!this.m_Handlers.TryGetValue(name, out List<Delegate> list))
            {
                return;
            }
            // Iterates a copy, so handlers added during a publish are not called in that publish.
            foreach (Delegate handler in list.ToArray())
            {
                // A handler whose parameters do not match the published argument count or types
                // makes DynamicInvoke throw, which stops the remaining handlers.
                handler.DynamicInvoke(args);
            }
        }

        public void Publish<A>(string name, A a) => this.Invoke(name, a);

        public void Publish<A, B>(string name, A a, B b) => this.Invoke(name, a, b);

        public void Clear()
        {
            this.m_Handlers.Clear();
        }
    }
}
