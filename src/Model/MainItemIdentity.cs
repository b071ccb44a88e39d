namespace ETModel
{
    /// <summary>
    /// 主要道具的 id
    /// </summary>
    public static class MainItemIdentity
    {
        /// <summary>
        /// 训练营积分（高级训练，初级转盘的消耗）
        /// </summary>
        public const int ID_Score1135 = 1135;

        /// <summary>
        /// 训练营道具（普通训练，超级转盘的消耗）
        /// </summary>
        public const int ID_Score1136 = 1136;
    }
}
