/*
 * Defines no logic of its own; the constructor just forwards to Theme.
 */
namespace ETModel
{
    /// <summary>
    /// 春节兑换：集齐第 1 档的消耗物品换取奖励
    /// </summary>
    public class SpringExchange : Theme
    {
        public SpringExchange(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
