/*
 * Non-numeric indexes, unknown ids and other types all get a plain Activity; only DailySign config
 * ids get ActivityDailySign.
 */
namespace ETModel
{
    /// <summary>
    /// 角色的活动：按配置的活动类型构造条目（每日签到为 ActivityDailySign）
    /// </summary>
    public class ActivityContainer : DContainer<Activity>
    {
        protected override DEntity CreateEntry(string index, DData data)
        {
            return int.TryParse(index, out int id) && ActivityConfigCategory.Instance.Get(id)?.Type == ActivityType.DailySign ? new ActivityDailySign() : new Activity();
        }
    }
}
