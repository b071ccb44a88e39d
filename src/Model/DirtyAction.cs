namespace ETModel
{
    /// <summary>
    /// 角色需要同步出去的数据（按位）
    /// </summary>
    public enum DirtyAction
    {
        Figure = 1,
    }
}
