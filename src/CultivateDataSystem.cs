using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 养成属性各组的重算
    /// </summary>
    public static class CultivateDataSystem
    {
        /// <summary>
        /// 城堡形态：每个拥有的形态给 AttrValue + 星数 × AttrGrow
        /// </summary>
        public static void RefreshShapesAttr(this CultivateData self)
        {
            DData group = new DData();
            foreach (ShapeEns shape in self.Domain.ShapeContainer.Values)
            {
                ShapesConfig config = ShapesConfigCategory.Instance.Get(shape.ID);
                if (config?.Attr != null)
                {
                    group.AddFix64(config.Attr, config.AttrValue + config.AttrGrow * shape.Star);
                }
            }
            self.SetGroup("Shapes", group);
        }

        /// <summary>
        /// 形态羁绊：集齐的羁绊给属性
        /// </summary>
        public static void RefreshShapeFetter(this CultivateData self)
        {
            DData group = new DData();
            foreach (ShapeFetterConfig config in ShapeFetterConfigCategory.Instance.Values)
            {
                if (config.Attr != null && config.Shapes.All(id => self.Domain.ShapeContainer.Contains(id.ToString())))
                {
                    group.AddFix64(config.Attr, config.AttrValue);
                }
            }
            self.SetGroup("ShapeFetter", group);
        }

        /// <summary>
        /// 全局条件记录变了：重算达成的养成属性
        /// </summary>
        public static void RefreshCollectAttr(this CultivateData self, GlobalAttrRequire require)
        {
            DData group = new DData();
            foreach (CollectValueAttrConfig config in CollectValueAttrConfigCategory.Instance.Values)
            {
                if (config.Attr != null && self.Domain.GetRecord((int)TimelessType.GlobalAttr, (int)config.Require) >= config.Value)
                {
                    group.AddFix64(config.Attr, config.AttrValue);
                }
            }
            self.SetGroup("Collect", group);
        }

        private static void SetGroup(this CultivateData self, string name, DData group)
        {
            DData groups = self.Groups ?? new DData();
            groups.SetData(name, group);
            self.Groups = groups;
        }
    }
}
