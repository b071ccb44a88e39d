/*
 * Integer codes 1 to 3 for the three ways a slot can unlock.
 */
namespace ETModel
{
    /// <summary>
    /// 槽位解锁方式：功能解锁、堡垒等级、前一槽位已解锁
    /// </summary>
    public static class SlotUnlockType
    {
        public const int Unlock = 1;
        public const int Level = 2;
        public const int Front = 3;
    }
}
