namespace ETModel
{
    /// <summary>
    /// 上阵槽位的解锁方式：城堡等级、功能解锁、前一槽位解锁
    /// </summary>
    public enum SlotUnlockType
    {
        Level = 0,
        Unlock = 1,
        Front = 2,
    }
}
