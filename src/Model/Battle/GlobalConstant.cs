namespace ETHotfix
{
    public static class GlobalConstant
    {
        /// <summary>
        /// 未设置的位置
        /// </summary>
        public static readonly Fix3 DefaultFix3 = new Fix3(Fix64.MinValue, Fix64.MinValue, Fix64.MinValue);

        /// <summary>
        /// 是否写战斗日志
        /// </summary>
        public static bool PrintBattleLog;

        /// <summary>
        /// 部件（炮台、护甲、增幅器）的技能等级：每两档品质升一级
        /// </summary>
        public static int GetPartSkillLevel(int quality)
        {
            return quality <= 0 ? 1 : (quality + 1) / 2;
        }

        /// <summary>
        /// 试炼山谷的全部上阵槽位（HpP/CdP/HolyP 按此顺序）
        /// </summary>
        public static readonly int[] AllTrialSlot = { 101, 102, 103, 104, 105, 106, 201, 202 };

        /// <summary>
        /// 机械师（炮台机器人）的槽位
        /// </summary>
        public static readonly int TurretRoboteSlot = 302;

        /// <summary>
        /// 答题活动持续的天数
        /// </summary>
        public static readonly int QuestionDay = 7;
    }
}
