/*
 * Gives each subclass one static Instance, set on construction and cleared on disposal.
 */
namespace ETModel
{
    /// <summary>
    /// 单例组件：加入场景时即可通过 Instance 访问
    /// </summary>
    public abstract class SingleComponent<T> : Entity where T : SingleComponent<T>
    {
        public static T Instance { get; private set; }

        protected SingleComponent()
        {
            Instance = (T)this;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();
            // Cleared only if Instance is still this object, so disposing an older object keeps a
            // newer Instance.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
