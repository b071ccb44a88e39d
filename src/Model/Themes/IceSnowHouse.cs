/*
 * Gives each room a random diamond task taken from the theme's second table, and records its
 * choice in a numbered flag. Clearing a task's progress goes through AddTaskProg with the negated
 * current value.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 冰雪小屋：每个房间（任务 no）当前的钻石任务（主题第二张表的行 No）记在 DiamondTaskFlag，进度为该任务的进度；
    /// 完成钻石任务攒下的钻石（Diamond）从钻石箱领取，ProgValue 为领取次数
    /// </summary>
    public class IceSnowHouse : Theme
    {
        public IceSnowHouse(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        public static readonly ThemeFlag DiamondTaskFlag = new ThemeFlag("DiamondTaskFlag");

        public int Diamond { get => this.m_Data.QueryInt("Diamond"); set => this.Set("Diamond", value); }

        /// <summary>
        /// 给房间 no 随机换一个不同的钻石任务：（房间, 任务）
        /// </summary>
        public (int, int) GetRandomTask(int no)
        {
            int current = DiamondTaskFlag.Get(this, no);
            // The candidates are every No in the second table except the room's current task.
            List<int> tasks = this.GetConfig().GetCategory2<ThemeConfigCategory>().Values.Select(c => c.No).Where(n => n != current).ToList();
            // With no other candidate the current task is kept. Example: rows 1, 2, 3 with current
            // 2 picks 1 or 3.
            return (no, tasks.Count > 0 ? RandomX.I.SelectItem(tasks) : current);
        }

        /// <summary>
        /// Adding the negated progress brings it to 0 through the normal progress path.
        /// </summary>
        public void ClearDiamondTaskProg(int no) => this.AddTaskProg(no, -this.GetTaskProg(no));
    }
}
