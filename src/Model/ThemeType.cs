namespace ETModel
{
    /// <summary>
    /// 主题活动类型
    /// </summary>
    public static class ThemeType
    {
        public const int J2 = 20;
        public const int K1 = 21;
        public const int StarHarbor = 22;
        public const int ThemeTower = 23;
        public const int NationalPresent = 61;
    }
}
