namespace ETModel
{
    /// <summary>
    /// 任务类型（任务按类型累积进度）
    /// </summary>
    public static class TaskType
    {
        public const int EquipEnhance = 1061;
        public const int EquipStar = 1062;
        public const int EquipCompose = 1063;
        public const int EquipStrengthLevel = 1064;
        public const int ChallengeDungeon = 1065;
        /// <summary>
        /// 花园收集（任务 16 的进度同时计入）
        /// </summary>
        public const int GardenC = 1016;
    }
}
