using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 技能：单位的委任技能
    /// </summary>
    public class SkillHelper : SingleComponent<SkillHelper>
    {
        /// <summary>
        /// 单位有可委任给队伍的技能时返回 true，skill 为该技能
        /// </summary>
        public bool IsCanAppoint(UnitEns unit, ref int skill)
        {
            skill = unit.Config()?.AppointSkill ?? 0;
            return skill > 0;
        }
    }
}
