/*
 * Rebuilds each cultivation attribute group of a CultivateData from its Domain state and the
 * matching config tables. Every Refresh method builds a new attribute-to-value DData and stores it
 * under a fixed group name in self.Groups, replacing only that group, so any refresh can be called
 * again at any time. Most of them feed (attr, value) pairs through the private SetGroup overload,
 * which drops null attributes and zero values before passing each pair to AddFix64. The first
 * three build their DData directly and do not filter zero values.
 */
using System.Collections.Generic;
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
                // Shape IDs with no config, and configs without an Attr, add nothing to the group.
                ShapesConfig config = ShapesConfigCategory.Instance.Get(shape.ID);
                if (config?.Attr != null)
                {
                    // The value grows linearly with stars: AttrValue 10, AttrGrow 2 and Star 3
                    // give 16.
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
                // A fetter counts only when every listed shape is owned; ShapeContainer.Contains
                // is given each ID as a string. An empty Shapes list satisfies All, so such a
                // fetter always applies.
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
        public static void RefreshCollectAttr(this CultivateData self, GlobalAttrRequire require = default)
        {
            DData group = new DData();
            foreach (CollectValueAttrConfig config in CollectValueAttrConfigCategory.Instance.Values)
            {
                // The record is read under the GlobalAttr timeless type with the config's Require
                // as key; a record of 5 against Value 5 qualifies.
                if (config.Attr != null && self.Domain.GetRecord((int)TimelessType.GlobalAttr, (int)config.Require) >= config.Value)
                {
                    group.AddFix64(config.Attr, config.AttrValue);
                }
            }
            self.SetGroup("Collect", group);
        }

        /// <summary>
        /// 引擎：已生效的芯片等级（1..PowerChip.Level）的属性
        /// </summary>
        public static void RefreshEngineAttr(this CultivateData self)
        {
            // Level 3 takes every chip config whose Id is 3 or below.
            self.SetGroup("Engine", PowerChipConfigCategory.Instance.Values.Where(c => c.Id <= self.Domain.PowerChip.Level).Select(c => (c.Attr, c.AttrValue)));
        }

        /// <summary>
        /// 星宿：每颗星 等级 × AttrValue
        /// </summary>
        public static void RefreshZodiacAttr(this CultivateData self)
        {
            // Each star gives AttrValue times its level, so a level-0 star gives zero and SetGroup
            // drops it.
            self.SetGroup("Zodiac", ZodiacConfigCategory.Instance.Values.Select(c => (c.Attr, c.AttrValue * self.Domain.Zodiac.GetLevel(c.Id))));
        }

        /// <summary>
        /// 鱼竿：1..鱼竿等级的属性
        /// </summary>
        public static void RefreshFishRodAttr(this CultivateData self)
        {
            // Same Id-up-to-level rule as the engine group, using the fishing rod level.
            self.SetGroup("FishRod", FishRodConfigCategory.Instance.Values.Where(c => c.Id <= self.Domain.FishingInfo.FishingRodLevel).Select(c => (c.Attr, c.AttrValue)));
        }

        /// <summary>
        /// 鱼：拥有的每种鱼的属性
        /// </summary>
        public static void RefreshFishsAttr(this CultivateData self)
        {
            // Only fish configs whose Id is in Fishs contribute.
            self.SetGroup("Fishs", FishConfigCategory.Instance.Values.Where(c => self.Domain.Fishs.Contains(c.Id)).Select(c => (c.Attr, c.AttrValue)));
        }

        /// <summary>
        /// 收藏品石碑：放上石碑的收藏品的基础属性
        /// </summary>
        public static void RefresshCollectSteleAttr(this CultivateData self)
        {
            // Stele keys are strings; a key that does not parse becomes Get(0), and missing
            // configs are filtered out. Each placed collection contributes every entry in its
            // BaseAttr list, each resolved through CollectionAttrConfig.
            self.SetGroup("CollectStele", self.Domain.CollectionStele.GetReadOnlyData().Keys
                .Select(key => CollectionConfigCategory.Instance.Get(int.TryParse(key, out int id) ? id : 0)).Where(c => c != null)
                .SelectMany(c => c.BaseAttr).Select(id => CollectionAttrConfigCategory.Instance.Get(id)).Where(c => c != null).Select(c => (c.Attr, c.Value)));
        }

        /// <summary>
        /// 英魂：当前方案的属性
        /// </summary>
        public static void RefreshHeroSpirit(this CultivateData self)
        {
            self.SetGroup("HeroSpirit", self.Domain.HeroSpiritContainer.GetTotalAttr(self.Domain.HeroSpiritInfo.Plan));
        }

        /// <summary>
        /// 收藏值：已激活的收藏值属性
        /// </summary>
        public static void RefreshCollectValueAttr(this CultivateData self)
        {
            // Uses activation flags on the profile, keyed by config Id, rather than the record
            // thresholds that RefreshCollectAttr checks against the same config table.
            self.SetGroup("CollectValue", CollectValueAttrConfigCategory.Instance.Values.Where(c => PlayerProfile.CollectAttrFlagValue.Check(self.Domain.Profile, c.Id)).Select(c => (c.Attr, c.AttrValue)));
        }

        /// <summary>
        /// VIP：当前 VIP 等级的属性
        /// </summary>
        public static void RefreshVIPAttr(this CultivateData self)
        {
            VipConfig config = VipConfigCategory.Instance.Get(self.Domain.Charge.Level);
            // An unknown VIP level gives an empty group, which still replaces any earlier VIP
            // group.
            self.SetGroup("VIP", config == null ? new (string, Fix64)[0] : new[] { (config.Attr, config.AttrValue) });
        }

        /// <summary>
        /// Pairs with a null attribute or a Fix64.Zero value are skipped, so no zero entries are
        /// stored.
        /// </summary>
        private static void SetGroup(this CultivateData self, string name, IEnumerable<(string Attr, Fix64 Value)> attrs)
        {
            DData group = new DData();
            foreach ((string attr, Fix64 value) in attrs)
            {
                if (attr != null && value != Fix64.Zero)
                {
                    group.AddFix64(attr, value);
                }
            }
            self.SetGroup(name, group);
        }

        /// <summary>
        /// Groups is created on first use and assigned back after SetData so the new container is
        /// kept; a group with the same name is overwritten.
        /// </summary>
        private static void SetGroup(this CultivateData self, string name, DData group)
        {
            DData groups = self.Groups ?? new DData();
            groups.SetData(name, group);
            self.Groups = groups;
        }
    }
}
