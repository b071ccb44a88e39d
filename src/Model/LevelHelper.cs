using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 关卡：主线关卡数、塔的层数与奖励
    /// </summary>
    public class LevelHelper : SingleComponent<LevelHelper>
    {
        /// <summary>
        /// 主线的最后一章
        /// </summary>
        public int MaxBattleChapter => LevelBonusConfigCategory.Instance.Values.Where(c => c.Type == (int)LevelType.Main).Select(c => c.Chapter).DefaultIfEmpty().Max();
    }
}
