// Stand-in for the NPBehave behaviour-tree library fork: the node results, the running nodes
// (root, sequence, selector, multiframe action), the clock that ticks waiting actions and the blackboard.
using System;
using System.Collections.Generic;

namespace NPBehave.Action
{
    public enum Result
    {
        Success,
        Failed,
        Progress,
    }
}

namespace NPBehave
{
    public abstract class Node
    {
        public Container ParentNode { get; set; }

        public Root RootNode { get; private set; }

        public bool IsActive { get; private set; }

        public void Start()
        {
            this.IsActive = true;
            this.DoStart();
        }

        /// <summary>
        /// 请求中断：节点随后以 Stopped 报告结果
        /// </summary>
        public void Stop()
        {
            if (this.IsActive)
            {
                this.DoStop();
            }
        }

        protected abstract void DoStart();

        protected abstract void DoStop();

        protected void Stopped(bool success)
        {
            this.IsActive = false;
            this.ParentNode?.ChildStopped(this, success);
        }

        public virtual void SetRoot(Root root)
        {
            this.RootNode = root;
        }
    }

    public abstract class Container : Node
    {
        public abstract void ChildStopped(Node child, bool success);
    }

    /// <summary>
    /// 依次执行子节点；StopOn 为结束整个组合的子节点结果（顺序：失败，选择：成功）
    /// </summary>
    public abstract class Composite : Container
    {
        private readonly Node[] m_Children;

        private int m_Index;

        private bool m_StopRequested;

        protected abstract bool StopOn { get; }

        protected Composite(Node[] children)
        {
            this.m_Children = children;
            foreach (Node child in children)
            {
                child.ParentNode = this;
            }
        }

        public override void SetRoot(Root root)
        {
            base.SetRoot(root);
            foreach (Node child in this.m_Children)
            {
                child.SetRoot(root);
            }
        }

        protected override void DoStart()
        {
            this.m_StopRequested = false;
            this.m_Index = -1;
            this.Next();
        }

        protected override void DoStop()
        {
            this.m_StopRequested = true;
            this.m_Children[this.m_Index].Stop();
        }

        public override void ChildStopped(Node child, bool success)
        {
            if (this.m_StopRequested || success == this.StopOn)
            {
                this.Stopped(success);
                return;
            }
            this.Next();
        }

        private void Next()
        {
            if (++this.m_Index < this.m_Children.Length)
            {
                this.m_Children[this.m_Index].Start();
            }
            else
            {
                this.Stopped(!this.StopOn);
            }
        }
    }

    public class Sequence : Composite
    {
        public Sequence(params Node[] children) : base(children)
        {
        }

        protected override bool StopOn => false;
    }

    public class Selector : Composite
    {
        public Selector(params Node[] children) : base(children)
        {
        }

        protected override bool StopOn => true;
    }

    /// <summary>
    /// 多帧动作：开始时与每次时钟更新时以 false 调用，直到不再返回 Progress；中断时以 true 调用
    /// </summary>
    public class ActionNode : Node
    {
        private readonly Func<bool, Action.Result> m_Func;

        private bool m_Observing;

        public ActionNode(Func<bool, Action.Result> func)
        {
            this.m_Func = func;
        }

        protected override void DoStart()
        {
            this.Tick();
        }

        private void Tick()
        {
            Action.Result result = this.m_Func(false);
            if (result == Action.Result.Progress)
            {
                if (!this.m_Observing)
                {
                    this.m_Observing = true;
                    this.RootNode.Clock.AddUpdateObserver(this.Tick);
                }
                return;
            }
            this.Finish(result);
        }

        protected override void DoStop()
        {
            this.Finish(this.m_Func(true));
        }

        private void Finish(Action.Result result)
        {
            if (!this.IsActive)
            {
                return;
            }
            if (this.m_Observing)
            {
                this.m_Observing = false;
                this.RootNode.Clock.RemoveUpdateObserver(this.Tick);
            }
            this.Stopped(result == Action.Result.Success);
        }
    }

    /// <summary>
    /// 树根：运行一次子节点，结束时回调结果
    /// </summary>
    public class Root : Container
    {
        private readonly Node m_Child;

        public Blackboard Blackboard { get; } = new Blackboard();

        public Clock Clock { get; } = new Clock();

        public event System.Action<bool> OnFinish;

        public Root(Node child)
        {
            this.m_Child = child;
            child.ParentNode = this;
            this.SetRoot(this);
        }

        public override void SetRoot(Root root)
        {
            base.SetRoot(root);
            this.m_Child.SetRoot(root);
        }

        protected override void DoStart()
        {
            this.m_Child.Start();
        }

        protected override void DoStop()
        {
            this.m_Child.Stop();
        }

        /// <summary>
        /// NPBehave's Root starts its child again after it finishes unless a stop was requested;
        /// this Root stops after one run and reports through OnFinish.
        /// </summary>
        public override void ChildStopped(Node child, bool success)
        {
            this.Stopped(success);
            this.OnFinish?.Invoke(success);
        }
    }

    /// <summary>
    /// Unlike NPBehave's Clock, this one keeps no timers and its Update takes no elapsed time; it
    /// only calls each update observer once per call, skipping any removed earlier in the same
    /// pass.
    /// </summary>
    public class Clock
    {
        private readonly List<System.Action> m_Observers = new List<System.Action>();

        public void AddUpdateObserver(System.Action action)
        {
            this.m_Observers.Add(action);
        }

        public void RemoveUpdateObserver(System.Action action)
        {
            this.m_Observers.Remove(action);
        }

        public void Update()
        {
            foreach (System.Action action in this.m_Observers.ToArray())
            {
                if (this.m_Observers.Contains(action))
                {
                    action();
                }
            }
        }
    }

    public class Blackboard
    {
        private readonly Dictionary<string, object> m_Data = new Dictionary<string, object>();

        public T Get<T>(string key)
        {
            return this.m_Data.TryGetValue(key, out object value) ? (T)value : default;
        }

        /// <summary>
        /// Set here only stores the value, whereas NPBehave's Blackboard also queues notifications
        /// to its observers when a key is added or changed; this stub has no observers.
        /// </summary>
        public void Set<T>(string key, T value)
        {
            this.m_Data[key] = value;
        }
    }

    /// <summary>
    /// 动作节点的数据：OwnerRuntimeTree 为运行它的树，GetFunc2ToBeDone 给出多帧动作
    /// </summary>
    [Serializable]
    public abstract class ANPActionData
    {
        [NonSerialized]
        public object OwnerRuntimeTree;

        [NonSerialized]
        public Func<bool, Action.Result> Func2;

        public virtual Func<bool, Action.Result> GetFunc2ToBeDone()
        {
            return this.Func2;
        }
    }
}
