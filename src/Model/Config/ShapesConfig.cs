/*
 * Castle shape rows bind a blueprint item, a quality, a skill and an attribute with a base value
 * and per-star growth. The category finds shapes by quality, skill or item using linear scans.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 城堡外形
    /// </summary>
    public class ShapesConfig : IConfig
    {
        public int Id { get; set; }
        public AtkType AtkType;

        /// <summary>
        /// 由图纸道具 Item 获得，带一个城堡技能；属性为 AttrValue + 星数 × AttrGrow
        /// </summary>
        public int Item;
        public int Quality;
        public int Skill;
        /// <summary>
        /// 排序（一键配技能时同等级的先后）
        /// </summary>
        public int Sort;
        public int MaxStar;
        public string Attr;
        public Fix64 AttrValue;
        public Fix64 AttrGrow;
    }

    public class ShapesConfigCategory : ConfigCategory<ShapesConfigCategory, ShapesConfig>
    {
        /// <summary>
        /// 该品质全部形态的图纸道具 id
        /// </summary>
        public List<int> GetShapesByQuality(int quality) => this.Values.Where(c => c.Quality == quality).Select(c => c.Item).ToList();

        /// <summary>
        /// Returns the shape's Id, not its Item, and 0 when no shape has that skill.
        /// </summary>
        public int GetShapeBySkill(int skill) => this.Values.FirstOrDefault(c => c.Skill == skill)?.Id ?? 0;

        /// <summary>
        /// Returns null when no shape uses that item.
        /// </summary>
        public ShapesConfig GetShapeByItem(int item) => this.Values.FirstOrDefault(c => c.Item == item);
    }
}
