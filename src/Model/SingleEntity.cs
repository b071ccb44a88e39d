/*
 * Same static-instance pattern for entities: the most recently constructed object becomes
 * Instance.
 */
namespace ETModel
{
    /// <summary>
    /// 单例实体：加入场景时即可通过 Instance 访问
    /// </summary>
    public abstract class SingleEntity<T> : Entity where T : SingleEntity<T>
    {
        public static T Instance { get; private set; }

        protected SingleEntity()
        {
            Instance = (T)this;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Disposing a replaced object leaves the current Instance untouched.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
