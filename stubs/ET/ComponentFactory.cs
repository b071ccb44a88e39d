// Stand-in for the ET framework core: creates components and runs their Awake systems.
using System;

namespace ETModel
{
    public static class ComponentFactory
    {
        public static Component CreateWithParent(Type type, Component parent, Action<Component> attach = null)
        {
            // This stub always builds a new instance, never pooled; ET's factory can fetch
            // components from Game.ObjectPool instead.
            Component component = (Component)Activator.CreateInstance(type, true);
            component.Parent = parent;
            attach?.Invoke(component);
            Game.EventSystem.Awake(component);
            return component;
        }

        public static T CreateWithParent<T>(Component parent) where T : Component, new()
        {
            return (T)CreateWithParent(typeof(T), parent);
        }

        public static T CreateWithParent<T, A>(Component parent, A a, Action<Component> attach = null) where T : Component, new()
        {
            T component = new T();
            component.Parent = parent;
            attach?.Invoke(component);
            Game.EventSystem.Awake(component, a);
            return component;
        }

        public static T Create<T>() where T : Component, new()
        {
            return CreateWithParent<T>(null);
        }

        public static T Create<T, A>(A a) where T : Component, new()
        {
            return CreateWithParent<T, A>(null, a);
        }
    }
}
