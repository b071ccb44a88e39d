/*
 * Each operation takes the acting role. No and num pick a tier and a count.
 */
namespace ETModel
{
    /// <summary>
    /// 一个主题活动的调度器：开放状态、角色同步与通用领奖/购买操作（返回错误键，null 为成功）
    /// </summary>
    public interface IThemeHandler
    {
        int ID { get; }

        int StartTime { get; }

        bool IsOpening();

        void Sync(Role role);

        void Stop(Role role, Theme theme);

        string DoBonus(Role role, int no);

        /// <summary>
        /// DoBuy and DoShop take a count in addition to the tier number.
        /// </summary>
        string DoBuy(Role role, int no, int num);

        string DoShop(Role role, int no, int num);

        string DoFreeBonus(Role role, int no);

        string DoBonusTask(Role role, int taskId);

        /// <summary>
        /// DoBonusTasks takes no task id; DoBonusGroupTasks narrows to one group.
        /// </summary>
        string DoBonusTasks(Role role);

        string DoBonusGroupTasks(Role role, int group);

        /// <summary>
        /// DoBuyScore takes only a count, with no tier.
        /// </summary>
        string DoBuyScore(Role role, int num);
    }
}
