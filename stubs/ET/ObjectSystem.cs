// Stand-in for the ET framework core: the object systems (Awake, Start, Update, Load, Destroy) found by [ObjectSystem].
using System;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ObjectSystemAttribute : Attribute
    {
    }

    public interface IObjectSystem
    {
        Type Type();
    }

    public interface IAwakeSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface IAwakeSystem<A> : IObjectSystem
    {
        void Run(object o, A a);
    }

    public interface IStartSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface IUpdateSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface ILoadSystem : IObjectSystem
    {
        void Run(object o);
    }

    public interface IDestroySystem : IObjectSystem
    {
        void Run(object o);
    }

    public abstract class AwakeSystem<T> : IAwakeSystem
    {
        public Type Type() => typeof(T);

        public void Run(object o) => this.Awake((T)o);

        public abstract void Awake(T self);
    }

    public abstract class AwakeSystem<T, A> : IAwakeSystem<A>
    {
        public Type Type() => typeof(T);

        public void Run(object o, A a) => this.Awake((T)o, a);

        public abstract void Awake(T self, A a);
    }

    public abstract class StartSystem<T> : IStartSystem
    {
        public Type Type() => typeof(T);

        public void Run(object o) => this.Start((T)o);

        public abstract void Start(T self);
    }

    public abstract class UpdateSystem<T> : IUpdateSystem
    {
        public Type Type() => typeof(T);

        public void Run(object o) => this.Update((T)o);

        public abstract void Update(T self);
    }

    public abstract class LoadSystem<T> : ILoadSystem
    {
        public Type Type() => typeof(T);

        public void Run(object o) => this.Load((T)o);

        public abstract void Load(T self);
    }

    public abstract class DestroySystem<T> : IDestroySystem
    {
        public Type Type() => typeof(T);

        public void Run(object o) => this.Destroy((T)o);

        public abstract void Destroy(T self);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class HideInHierarchyAttribute : Attribute
    {
    }
}
