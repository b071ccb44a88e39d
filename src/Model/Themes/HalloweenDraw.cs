/*
 * A draw theme with no members of its own; progress and play rewards come from Theme and
 * IPlayRewardable.
 */
namespace ETModel
{
    /// <summary>
    /// 万圣节抽选巫师：抽选累计进度（ProgValue），占卜领进度所到的那一档；ProgValue3 为抽选次数
    /// </summary>
    public class HalloweenDraw : Theme, IPlayRewardable
    {
        public HalloweenDraw(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
