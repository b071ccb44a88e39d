// Stand-in for the ET framework core: finds object systems and event handlers in the registered assemblies and runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ETModel
{
    public sealed class EventSystem
    {
        private readonly List<Assembly> m_Assemblies = new List<Assembly>();
        private readonly List<Type> m_Types = new List<Type>();
        private readonly Dictionary<Type, List<IObjectSystem>> m_Systems = new Dictionary<Type, List<IObjectSystem>>();
        private readonly Dictionary<string, List<IEvent>> m_Events = new Dictionary<string, List<IEvent>>();
        private readonly Dictionary<Type, List<IAsyncEvent>> m_AsyncEvents = new Dictionary<Type, List<IAsyncEvent>>();
        private readonly Dictionary<long, Component> m_Updates = new Dictionary<long, Component>();
        private readonly Dictionary<long, Component> m_Loads = new Dictionary<long, Component>();
        private readonly List<Component> m_Starts = new List<Component>();

        public void Add(params Assembly[] assemblies)
        {
            foreach (Assembly assembly in assemblies)
            {
                if (this.m_Assemblies.Contains(assembly))
                {
                    continue;
                }
                this.m_Assemblies.Add(assembly);
                this.m_Types.AddRange(assembly.GetTypes());
            }

            this.m_Systems.Clear();
            this.m_Events.Clear();
            this.m_AsyncEvents.Clear();
            foreach (Type type in this.m_Types)
            {
                if (type.IsAbstract)
                {
                    continue;
                }
                if (type.IsDefined(typeof(ObjectSystemAttribute), false) && Activator.CreateInstance(type) is IObjectSystem system)
                {
                    if (!this.m_Systems.TryGetValue(system.Type(), out List<IObjectSystem> list))
                    {
                        this.m_Systems[system.Type()] = list = new List<IObjectSystem>();
                    }
                    list.Add(system);
                }
                foreach (EventAttribute attribute in type.GetCustomAttributes<EventAttribute>(false))
                {
                    if (!this.m_Events.TryGetValue(attribute.Type, out List<IEvent> list))
                    {
                        this.m_Events[attribute.Type] = list = new List<IEvent>();
                    }
                    list.Add((IEvent)Activator.CreateInstance(type));
                }
                if (type.IsDefined(typeof(AsyncEventAttribute), false))
                {
                    IAsyncEvent handler = (IAsyncEvent)Activator.CreateInstance(type);
                    if (!this.m_AsyncEvents.TryGetValue(handler.ArgType, out List<IAsyncEvent> list))
                    {
                        this.m_AsyncEvents[handler.ArgType] = list = new List<IAsyncEvent>();
                    }
                    list.Add(handler);
                }
            }
        }

        public IReadOnlyList<Type> GetTypes() => this.m_Types;

        public List<Type> GetSubclass(Type baseType)
        {
            return this.m_Types.Where(t => !t.IsAbstract && baseType.IsAssignableFrom(t) && t != baseType).ToList();
        }

        private IEnumerable<T> Systems<T>(Component component) where T : IObjectSystem
        {
            if (!this.m_Systems.TryGetValue(component.GetType(), out List<IObjectSystem> list))
            {
                return Array.Empty<T>();
            }
            return list.OfType<T>().ToArray();
        }

        private void Track(Component component)
        {
            if (this.Systems<IUpdateSystem>(component).Any())
            {
                this.m_Updates[component.InstanceId] = component;
            }
            if (this.Systems<ILoadSystem>(component).Any())
            {
                this.m_Loads[component.InstanceId] = component;
            }
            if (this.Systems<IStartSystem>(component).Any())
            {
                this.m_Starts.Add(component);
            }
        }

        /// <summary>
        /// In this stub Awake systems, and likewise Start, Load and Destroy systems, run with no
        /// try/catch, so one that throws stops the rest and the exception reaches the caller, such
        /// as ComponentFactory or AddComponent; ET's EventSystem catches and logs the exception of
        /// each such system. Update systems and Publish handlers are caught here as in ET.
        /// </summary>
        public void Awake(Component component)
        {
            this.Track(component);
            foreach (IAwakeSystem system in this.Systems<IAwakeSystem>(component))
            {
                system.Run(component);
            }
        }

        public void Awake<A>(Component component, A a)
        {
            this.Track(component);
            foreach (IAwakeSystem<A> system in this.Systems<IAwakeSystem<A>>(component))
            {
                system.Run(component, a);
            }
        }

        public void Destroy(Component component)
        {
            this.m_Updates.Remove(component.InstanceId);
            this.m_Loads.Remove(component.InstanceId);
            this.m_Starts.Remove(component);
            foreach (IDestroySystem system in this.Systems<IDestroySystem>(component))
            {
                system.Run(component);
            }
        }

        public void Load()
        {
            foreach (Component component in this.m_Loads.Values.ToArray())
            {
                if (component.IsDisposed)
                {
                    continue;
                }
                foreach (ILoadSystem system in this.Systems<ILoadSystem>(component))
                {
                    system.Run(component);
                }
            }
        }

        public void Update()
        {
            Component[] starts = this.m_Starts.ToArray();
            this.m_Starts.Clear();
            foreach (Component component in starts)
            {
                foreach (IStartSystem system in this.Systems<IStartSystem>(component))
                {
                    system.Run(component);
                }
            }

            foreach (Component component in this.m_Updates.Values.ToArray())
            {
                if (component.IsDisposed)
                {
                    continue;
                }
                foreach (IUpdateSystem system in this.Systems<IUpdateSystem>(component))
                {
                    try
                    {
                        system.Run(component);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }
        }

        public void Publish(string type, params object[] args)
        {
            if (!this.m_Events.TryGetValue(type, out List<IEvent> list))
            {
                return;
            }
            foreach (IEvent handler in list)
            {
                try
                {
                    handler.Handle(args);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public async ETTask PublishAsync<T>(T arg)
        {
            if (!this.m_AsyncEvents.TryGetValue(typeof(T), out List<IAsyncEvent> list))
            {
                return;
            }
            foreach (IAsyncEvent handler in list.ToArray())
            {
                try
                {
                    await handler.Handle(arg);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }
    }
}
