/*
 * A HeroEquipEns subclass whose only member is a Create factory that hides the base one and
 * returns this type.
 */
namespace ETModel
{
    /// <summary>
    /// 共鸣生成的英雄装备（不入背包，养成数据取自共鸣槽位）
    /// </summary>
    public class ResonanceEquipEns : HeroEquipEns
    {
        public static new ResonanceEquipEns Create(DEntity parent, string key, DData data) => Create<ResonanceEquipEns>(parent, key, data);
    }
}
