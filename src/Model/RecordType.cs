namespace ETModel
{
    /// <summary>
    /// 有名字的永久记录 id
    /// </summary>
    public static class RecordType
    {
        public const int AccumulateStrengthEquipCount = 1531;
    }
}
