/*
 * Config rows for hero spirits by chapter, with per-star attribute gains and material needs; a row
 * counts as a skill when its Skill id is positive.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 英魂：所在章节；Index 为章节内的技能序号（0 为属性英魂），每星给 AttrValue 的 Attr
    /// </summary>
    public class HeroSpiritConfig : IConfig
    {
        public int Id { get; set; }

        public int Chapter { get; set; }

        public int Index { get; set; }

        public int Skill { get; set; }

        public bool Disable { get; set; }

        public string Attr { get; set; }

        public Fix64 AttrValue { get; set; }

        /// <summary>
        /// 最高星数，与激活和每升一星要的材料（道具 id）
        /// </summary>
        public int Star { get; set; }

        public int[] Needs { get; set; } = new int[0];

        public bool IsSkill() => this.Skill > 0;

        public int GetSkillId() => this.Skill;
    }

    public class HeroSpiritConfigCategory : ConfigCategory<HeroSpiritConfigCategory, HeroSpiritConfig>
    {
        /// <summary>
        /// DefaultIfEmpty makes an empty table report chapter 0 instead of making Max throw.
        /// </summary>
        public int MaxChapter => this.Values.Select(c => c.Chapter).DefaultIfEmpty(0).Max();

        /// <summary>
        /// Only skill rows match, so an attribute spirit with the same chapter and index is never
        /// returned; no match gives null.
        /// </summary>
        public HeroSpiritConfig GetSkill(int chapter, int index) => this.Values.FirstOrDefault(c => c.Chapter == chapter && c.Index == index && c.IsSkill());
    }
}
