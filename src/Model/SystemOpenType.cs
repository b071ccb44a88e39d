namespace ETModel
{
    /// <summary>
    /// 系统开放（功能解锁 id，UnlockConfig）
    /// </summary>
    public static class SystemOpenType
    {
        public const int ChallengeDungeonJump = 171;
    }
}
