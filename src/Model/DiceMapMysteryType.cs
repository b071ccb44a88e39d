namespace ETModel
{
    /// <summary>
    /// 骰子的神秘效果：多走（步长取事件 703）、倾向事件格
    /// </summary>
    public enum DiceMapMysteryType
    {
        None,
        MoreRoll,
        ToEvent,
    }
}
