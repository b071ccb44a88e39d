using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// 反射查找方法时用的标志
    /// </summary>
    public static class Reflection
    {
        /// <summary>
        /// 可被调用的公开实例方法（含继承的）
        /// </summary>
        public const BindingFlags BindingPublicInvoker = BindingFlags.Public | BindingFlags.Instance;
    }
}
