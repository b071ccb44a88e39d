/*
 * Plain per-unit counters with a death flag; the class has no logic.
 */
namespace ETHotfix
{
    /// <summary>
    /// 一个单位的战斗统计
    /// </summary>
    public class DamageInfo
    {
        public int UnitId;
        public long Damage;
        public long Suffer;
        public long Cure;
        public bool IsDie;
    }
}
