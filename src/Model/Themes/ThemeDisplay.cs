/*
 * Keeps a completion flag per condition id and answers IsFinish for a reward tier from it.
 */
namespace ETModel
{
    /// <summary>
    /// 主题展示关卡：按达成条件（关卡 No）记完成标记；奖励档的条件（Cond）为要完成的关卡
    /// </summary>
    public class ThemeDisplay : Theme
    {
        public ThemeDisplay(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        /// <summary>
        /// 各达成条件是否完成
        /// </summary>
        public static readonly ThemeFlag FinishFlag = new ThemeFlag("FinishFlag");

        public override bool IsFinish(int no)
        {
            ThemeConfig config = this.GetConfig(no);
            // The flag is read at the tier's Cond, not at its No; an unknown No is never finished.
            return config != null && FinishFlag.Check(this, config.Cond);
        }
    }
}
