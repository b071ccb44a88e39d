/*
 * Integer record ids kept as constants. The draw and quiz ids run from 1901 to 1918 without gaps,
 * and 1531 stands alone.
 */
namespace ETModel
{
    /// <summary>
    /// 有名字的永久记录 id
    /// </summary>
    public static class RecordType
    {
        public const int AccumulateStrengthEquipCount = 1531;

        // 抽卡
        public const int ShapeDrawSkin = 1901;
        public const int SkinDrawSSR = 1902;
        public const int SkinDrawSSSR = 1903;
        public const int DrawGoldUpTimes = 1904;
        public const int DrawGoldShapeUpTimes = 1905;
        public const int DrawSSR = 1906;
        public const int GodDrawSSR = 1907;
        public const int GoldDrawSSR = 1908;
        public const int DrawShape = 1909;
        public const int DrawGod = 1910;
        public const int DrawWeaponLevelUpSeed = 1911;
        public const int DrawWeaponSeed = 1912;

        // 答题
        public const int Question = 1913;
        public const int QuestionRightTime = 1914;
        public const int QuestionContinue = 1915;

        public const int ArkSec = 1916;
        public const int DoubleChargeValue = 1917;
        public const int AddFishToBig = 1918;

        /// <summary>
        /// 共鸣：以解锁 id 记（见 PlayerExtension.UnlockDrawPoolTeam 的 IsUnlockResonance*）
        /// </summary>
        public const int ResonanceEast = 36;
        /// <summary>
        /// The three resonance ids 36, 75 and 156 lie far below the other constants, so they cannot
        /// collide with them.
        /// </summary>
        public const int ResonanceNorth = 75;
        public const int ResonancePolar = 156;
    }
}
