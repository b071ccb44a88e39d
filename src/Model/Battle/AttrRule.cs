/*
 * Immutable holder of one integer sub key, which can only be set through Create.
 */
namespace ETModel
{
    /// <summary>
    /// 单位属性的匹配规则：带这个子键的扩展属性也计入该单位（如所在排、召唤物）
    /// </summary>
    public class AttrRule
    {
        public int SubKey { get; private set; }

        public static AttrRule Create(int subKey)
        {
            return new AttrRule { SubKey = subKey };
        }
    }
}
