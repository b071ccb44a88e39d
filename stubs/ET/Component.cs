// Stand-in for the ET framework core: the base of every component (id, parent, disposal).
using System;

namespace ETModel
{
    public abstract class Component : IDisposable
    {
        public long InstanceId { get; protected set; }

        public long Id { get; set; }

        public Component Parent { get; set; }

        public bool IsDisposed => this.InstanceId == 0;

        protected Component()
        {
            this.InstanceId = IdGenerater.GenerateInstanceId();
            this.Id = this.InstanceId;
        }

        public T GetParent<T>() where T : Component
        {
            return this.Parent as T;
        }

        public Entity Entity => this.Parent as Entity;

        protected virtual void OnDisposed()
        {
        }

        /// <summary>
        /// This stub never recycles the component into an object pool; ET's Dispose returns pooled
        /// components to Game.ObjectPool.
        /// </summary>
        public virtual void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            Game.EventSystem.Destroy(this);
            this.OnDisposed();
            this.InstanceId = 0;
            if (this.Parent is Entity entity && !entity.IsDisposed)
            {
                entity.DetachComponent(this);
            }
            this.Parent = null;
        }
    }
}
