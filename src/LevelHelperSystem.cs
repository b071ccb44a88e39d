using ETModel;

namespace ETHotfix
{
    public static class LevelHelperSystem
    {
        /// <summary>
        /// 主线第 chapter 章第 level 关之前共有多少关（include 时连同这一关）
        /// </summary>
        public static int GetTotalLevelCount(this LevelHelper self, int chapter, int level, bool include)
        {
            return LevelBonusConfigCategory.Instance.GetMainLevelCount(chapter, level, include);
        }

        /// <summary>
        /// 类型为 levelType 的关卡已没有第 level 层（全部通过）
        /// </summary>
        public static bool IsFinishLv(this LevelHelper self, int levelType, int level)
        {
            return LevelBonusConfigCategory.Instance.GetConfig(levelType, level) == null;
        }

        /// <summary>
        /// 类型为 levelType 的关卡第 level 层的奖励
        /// </summary>
        public static LevelBonusConfig GetLevelBouns(this LevelHelper self, LevelType levelType, int level)
        {
            return LevelBonusConfigCategory.Instance.GetConfig((int)levelType, level);
        }
    }
}
