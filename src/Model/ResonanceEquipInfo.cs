/*
 * Plain field bag for one shared equipment part, with no validation and zero defaults.
 */
namespace ETModel
{
    /// <summary>
    /// 共鸣给某部位的装备：来自最强英雄们该部位装备中最弱的一件
    /// </summary>
    public class ResonanceEquipInfo
    {
        public int ClassId;
        public int Quality;
        public int Level;
        public int Star;
        public int Awake;
        public int SLevel;
    }
}
