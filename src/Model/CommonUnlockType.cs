/*
 * Named unlock ids used in code instead of raw numbers; each constant must equal the Id of its
 * unlock config row.
 */
namespace ETModel
{
    /// <summary>
    /// 常用的功能解锁 id（UnlockConfig.Id）
    /// </summary>
    public static class CommonUnlockType
    {
        public const int Fishing = 146;
        public const int HeroSpiritTeam = 155;
        public const int ArtisanUpgrade = 161;
        public const int CollectionUpgrade = 162;
        public const int AddTitle = 163;
        public const int DroneUp = 164;
    }
}
