/*
 * A Theme subclass whose only member is a constructor passing its arguments to the base.
 */
namespace ETModel
{
    /// <summary>
    /// 红包雨：ProgValue 为已领的次数（只领一次）
    /// </summary>
    public class RedPacketRain : Theme
    {
        public RedPacketRain(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
