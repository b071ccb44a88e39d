// Stand-in for the ET framework core: ETTask, a single-threaded awaitable whose continuations run when its result is set.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace ETModel
{
    internal enum ETTaskState
    {
        Pending,
        Succeeded,
        Faulted,
    }

    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder))]
    public class ETTask : ICriticalNotifyCompletion
    {
        private ETTaskState m_State;
        private Action m_Continuation;
        private ExceptionDispatchInfo m_Exception;

        public static ETTask CompletedTask => new ETTask { m_State = ETTaskState.Succeeded };

        public static ETTask Create()
        {
            return new ETTask();
        }

        public bool IsCompleted => this.m_State != ETTaskState.Pending;

        public ETTask GetAwaiter() => this;

        public void GetResult()
        {
            if (this.m_State == ETTaskState.Faulted)
            {
                this.m_Exception.Throw();
            }
            if (this.m_State == ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask has not completed");
            }
        }

        public void SetResult()
        {
            if (this.m_State != ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            this.m_State = ETTaskState.Succeeded;
            this.RunContinuation();
        }

        public void SetException(Exception e)
        {
            if (this.m_State != ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            this.m_State = ETTaskState.Faulted;
            this.m_Exception = ExceptionDispatchInfo.Capture(e);
            this.RunContinuation();
        }

        private void RunContinuation()
        {
            Action continuation = this.m_Continuation;
            this.m_Continuation = null;
            continuation?.Invoke();
        }

        public void OnCompleted(Action continuation)
        {
            if (this.IsCompleted)
            {
                continuation();
                return;
            }
            this.m_Continuation += continuation;
        }

        public void UnsafeOnCompleted(Action continuation) => this.OnCompleted(continuation);

        public async ETVoid Coroutine()
        {
            await this;
        }
    }

    [AsyncMethodBuilder(typeof(ETAsyncTaskMethodBuilder<>))]
    public class ETTask<T> : ICriticalNotifyCompletion
    {
        private ETTaskState m_State;
        private T m_Value;
        private Action m_Continuation;
        private ExceptionDispatchInfo m_Exception;

        public static ETTask<T> Create()
        {
            return new ETTask<T>();
        }

        public static ETTask<T> FromResult(T value)
        {
            return new ETTask<T> { m_State = ETTaskState.Succeeded, m_Value = value };
        }

        public bool IsCompleted => this.m_State != ETTaskState.Pending;

        public ETTask<T> GetAwaiter() => this;

        public T GetResult()
        {
            if (this.m_State == ETTaskState.Faulted)
            {
                this.m_Exception.Throw();
            }
            if (this.m_State == ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask has not completed");
            }
            return this.m_Value;
        }

        public void SetResult(T value)
        {
            if (this.m_State != ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            this.m_State = ETTaskState.Succeeded;
            this.m_Value = value;
            this.RunContinuation();
        }

        public void SetException(Exception e)
        {
            if (this.m_State != ETTaskState.Pending)
            {
                throw new InvalidOperationException("ETTask already completed");
            }
            this.m_State = ETTaskState.Faulted;
            this.m_Exception = ExceptionDispatchInfo.Capture(e);
            this.RunContinuation();
        }

        private void RunContinuation()
        {
            Action continuation = this.m_Continuation;
            this.m_Continuation = null;
            continuation?.Invoke();
        }

        public void OnCompleted(Action continuation)
        {
            if (this.IsCompleted)
            {
                continuation();
                return;
            }
            this.m_Continuation += continuation;
        }

        public void UnsafeOnCompleted(Action continuation) => this.OnCompleted(continuation);

        public async ETVoid Coroutine()
        {
            await this;
        }
    }

    /// <summary>A fire-and-forget async method: a fault is logged, never lost.</summary>
    [AsyncMethodBuilder(typeof(ETAsyncVoidMethodBuilder))]
    public struct ETVoid
    {
        public void Coroutine()
        {
        }
    }

    public struct ETAsyncTaskMethodBuilder
    {
        private ETTask m_Task;

        public static ETAsyncTaskMethodBuilder Create() => new ETAsyncTaskMethodBuilder { m_Task = new ETTask() };

        public ETTask Task => this.m_Task;

        public void SetException(Exception e) => this.m_Task.SetException(e);

        public void SetResult() => this.m_Task.SetResult();

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    public struct ETAsyncTaskMethodBuilder<T>
    {
        private ETTask<T> m_Task;

        public static ETAsyncTaskMethodBuilder<T> Create() => new ETAsyncTaskMethodBuilder<T> { m_Task = new ETTask<T>() };

        public ETTask<T> Task => this.m_Task;

        public void SetException(Exception e) => this.m_Task.SetException(e);

        public void SetResult(T value) => this.m_Task.SetResult(value);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }

    public struct ETAsyncVoidMethodBuilder
    {
        public static ETAsyncVoidMethodBuilder Create() => new ETAsyncVoidMethodBuilder();

        public ETVoid Task => default;

        public void SetException(Exception e) => Log.Error(e);

        public void SetResult()
        {
        }

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.OnCompleted(stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            awaiter.UnsafeOnCompleted(stateMachine.MoveNext);
        }

        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine
        {
            stateMachine.MoveNext();
        }

        public void SetStateMachine(IAsyncStateMachine stateMachine)
        {
        }
    }
}
