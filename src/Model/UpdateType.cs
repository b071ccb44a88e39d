namespace ETModel
{
    /// <summary>
    /// 角色杂项数据的刷新方式（Player.AddExtraMessage 的 type，value 为 Role.ExtraMessageType）
    /// </summary>
    public static class UpdateType
    {
        public const int Set = 1;
    }
}
