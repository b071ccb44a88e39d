/*
 * Plain int constants that are compared directly with int type values; the numbers are not
 * contiguous.
 */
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
        /// <summary>
        /// 个人活动：训练营开始训练的次数
        /// </summary>
        public const int PERSONAL_CASTLECAMP = 24;

        public const int NationalPresent = 61;
    }
}
