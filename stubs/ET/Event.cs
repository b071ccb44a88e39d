// Stand-in for the ET framework core: [Event] handlers raised by name and [AsyncEvent] handlers raised by argument type.
using System;

namespace ETModel
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EventAttribute : Attribute
    {
        public string Type { get; }

        public EventAttribute(string type)
        {
            this.Type = type;
        }
    }

    public interface IEvent
    {
        void Handle(object[] args);
    }

    public abstract class AEvent : IEvent
    {
        public void Handle(object[] args) => this.Run();

        public abstract void Run();
    }

    public abstract class AEvent<A> : IEvent
    {
        public void Handle(object[] args) => this.Run((A)args[0]);

        public abstract void Run(A a);
    }

    public abstract class AEvent<A, B> : IEvent
    {
        public void Handle(object[] args) => this.Run((A)args[0], (B)args[1]);

        public abstract void Run(A a, B b);
    }

    public abstract class AEvent<A, B, C> : IEvent
    {
        public void Handle(object[] args) => this.Run((A)args[0], (B)args[1], (C)args[2]);

        public abstract void Run(A a, B b, C c);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AsyncEventAttribute : Attribute
    {
    }

    public interface IAsyncEvent
    {
        Type ArgType { get; }

        ETTask Handle(object arg);
    }

    public abstract class AAsyncEvent<T> : IAsyncEvent
    {
        public Type ArgType => typeof(T);

        public ETTask Handle(object arg) => this.Run((T)arg);

        protected abstract ETTask Run(T arg);
    }
}
