/*
 * Joins a skin and a resource name with an underscore, so "a" and "b" give "a_b".
 */
namespace ETHotfix
{
    public static class SimpleString
    {
        /// <summary>
        /// 皮肤资源名：皮肤_资源
        /// </summary>
        public static string GetString(string skin, string name)
        {
            return $"{skin}_{name}";
        }
    }
}
