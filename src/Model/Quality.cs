namespace ETModel
{
    /// <summary>
    /// 品质
    /// </summary>
    public enum Quality
    {
        Purple = 2,
        Orange = 3,
        Red = 4,
        Gold = 5,
    }
}
