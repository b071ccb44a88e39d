/*
 * Stores the end time of a pushed gift pack under the short key "end".
 */
namespace ETModel
{
    /// <summary>
    /// 角色已推出的限时礼包（键为礼包 id）
    /// </summary>
    public class GiftPackEns : DEntity
    {
        public int EndTime { get => this.m_Data.QueryInt("end"); set => this.Set("end", value); }
    }
}
