/*
 * Contains nothing beyond a constructor handing its arguments to Theme.
 */
namespace ETModel
{
    /// <summary>
    /// 红包活动
    /// </summary>
    public class ThemeRedPacket : Theme
    {
        public ThemeRedPacket(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
