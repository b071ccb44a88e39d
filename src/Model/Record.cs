namespace ETModel
{
    /// <summary>
    /// 有名字的永久记录 id（按子类型记）
    /// </summary>
    public static class Record
    {
        /// <summary>
        /// 英雄毕业等级：子类型为英雄 id
        /// </summary>
        public const int HeroPassGrade = 1545;
    }
}
