namespace ETModel
{
    /// <summary>
    /// 功能解锁的配置与条件检查
    /// </summary>
    public class UnlockHelper : SingleComponent<UnlockHelper>
    {
    }
}
