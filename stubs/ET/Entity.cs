// Stand-in for the ET framework core: a component that holds other components, one of each type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    public class Entity : Component
    {
        private readonly Dictionary<Type, Component> m_Components = new Dictionary<Type, Component>();

        public Component AddComponent(Type type)
        {
            if (this.m_Components.ContainsKey(type))
            {
                throw new Exception($"AddComponent, component already exist, component: {type.Name}");
            }
            // In this stub the attach callback stores the component before its Awake systems run,
            // so GetComponent finds it during Awake and a throwing Awake leaves it stored; ET's
            // Entity stores it only after ComponentFactory returns from Awake.
            return ComponentFactory.CreateWithParent(type, this, c => this.m_Components[type] = c);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)this.AddComponent(typeof(T));
        }

        public T AddComponent<T, A>(A a) where T : Component, new()
        {
            Type type = typeof(T);
            if (this.m_Components.ContainsKey(type))
            {
                throw new Exception($"AddComponent, component already exist, component: {type.Name}");
            }
            return ComponentFactory.CreateWithParent<T, A>(this, a, c => this.m_Components[type] = c);
        }

        public T GetComponent<T>() where T : Component
        {
            return this.m_Components.TryGetValue(typeof(T), out Component component) ? (T)component : null;
        }

        public Component GetComponent(Type type)
        {
            return this.m_Components.TryGetValue(type, out Component component) ? component : null;
        }

        public void RemoveComponent<T>() where T : Component
        {
            this.RemoveComponent(typeof(T));
        }

        public void RemoveComponent(Type type)
        {
            if (this.m_Components.TryGetValue(type, out Component component))
            {
                this.m_Components.Remove(type);
                component.Dispose();
            }
        }

        internal void DetachComponent(Component component)
        {
            if (this.m_Components.TryGetValue(component.GetType(), out Component held) && held == component)
            {
                this.m_Components.Remove(component.GetType());
            }
        }

        public Component[] GetComponents()
        {
            return this.m_Components.Values.ToArray();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            foreach (Component component in this.m_Components.Values.ToArray())
            {
                component.Dispose();
            }
            this.m_Components.Clear();
            base.Dispose();
        }
    }
}
