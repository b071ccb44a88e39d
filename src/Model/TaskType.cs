/*
 * Task type ids used as keys for progress records; every id here falls between 1016 and 1104.
 */
namespace ETModel
{
    /// <summary>
    /// 任务类型（任务按类型累积进度）
    /// </summary>
    public static class TaskType
    {
        /// <summary>
        /// Equipment task types occupy 1061 through 1064, with the challenge dungeon next at 1065.
        /// </summary>
        public const int EquipEnhance = 1061;
        public const int EquipStar = 1062;
        public const int EquipCompose = 1063;
        public const int EquipStrengthLevel = 1064;
        public const int ChallengeDungeon = 1065;
        /// <summary>
        /// 花园收集（任务 16 的进度同时计入）
        /// </summary>
        public const int GardenC = 1016;
        /// <summary>
        /// 训练营：得到的积分（1135）与道具（1136），开始训练次数，抢夺次数
        /// </summary>
        public const int CastleTrainCampSenior = 1101;
        /// <summary>
        /// Train camp types run consecutively from 1101 to 1104.
        /// </summary>
        public const int CastleTrainCampNormal = 1102;
        public const int CastleTrainCampStart = 1103;
        public const int CastleTrainCampSnatch = 1104;
    }
}
