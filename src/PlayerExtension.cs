/*
 * Extension methods on Player and Role that rebuild attribute totals (collections, adventure
 * tiers, power chips), process experience and level-ups, grant and spend resources and items,
 * handle item use, assign units to throne slots and run unit draws. Most Player overloads forward
 * to Player.Role, so Role is where state actually changes. Attribute changes go through
 * ProfitData.RefreshAttr, which turns the ExtBonus and ExtUnlock keys into grants and unlocks and
 * wraps other player attributes in explore-balance calls. UseItem validates the request, sends it
 * to a per-type handler that reports how many items to charge, and only then calls CostItem.
 * TryDraw takes the per-slot outcome from PreDraw, resolves each slot to a unit, grants and logs
 * it, and releases its pooled dictionaries at the end.
 */
#define ENABLE_TDANALYTICS

using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 玩家扩展方法
    /// </summary>
    public static partial class PlayerExtension
    {
        public const string PushNotificationKey = "push_noti";

        #region 常规属性

        /// <summary>
        /// 刷新角色属性
        /// </summary>
        public static void FixPlayerAttrs(this Player self)
        {
            // Forwards to the Role overload, so Player and Role callers get the same full
            // recomputation.
            self.Role.FixPlayerAttrs();
        }

        /// <summary>
        /// 刷新角色属性
        /// </summary>
        public static void FixPlayerAttrs(this Role self)
        {
            // Clears ProfitData first so everything below is applied to an empty ProfitData rather
            // than on top of the previous totals.
            self.ProfitData.Reset();
            //收藏品属性
            if (self.Collections != null && self.IsUnlock(7))
            {
                // Collections count only when the collection map exists and unlock 7 is set;
                // inactive entries add nothing.
                foreach (CollectionEns artifact in self.Collections.Values)
                {
                    if (artifact.IsActive)
                    {
                        CollectionConfig artifactConfig = CollectionConfigCategory.Instance.Get(artifact.ID);
                        // Passing upLevel 0 makes each attribute use its flat Value, so base and
                        // fixed attributes are always applied once at their starting value.
                        artifact.RefreshNormalAttr(artifactConfig.BaseAttr, 0, true);
                        artifact.RefreshNormalAttr(artifactConfig.FixedAttr, 0, true);

                        int upLevel = artifact.Star;
                        if (upLevel > 0)
                        {
                            // Starred collections get a second pass worth Grow × Star on top of
                            // the flat pass. Example: Value 10, Grow 2, Star 3 gives RefreshAttr a
                            // value of 10 and then 6.
                            artifact.RefreshNormalAttr(artifactConfig.BaseAttr, upLevel, true);
                            artifact.RefreshNormalAttr(artifactConfig.FixedAttr, upLevel, true);
                        }
                    }
                }
            }

            // Adventure tiers are unlocked by Charge.Level, not by castle level.
            int level = self.Charge.Level;
            //冒险任务
            foreach (AdventureConfig a in AdventureConfigCategory.Instance.Values)
            {
                // Stops at the first config whose Id is above the level, so with level 3 the tiers
                // with Id 1, 2 and 3 apply and iteration ends at Id 4. Any later entry is skipped
                // even if its Id is lower.
                if (level < a.Id)
                    break;

                // reset is true, so ExtBonus and ExtUnlock entries grant and unlock nothing during
                // a rebuild; only plain player attributes are applied again.
                self.RefreshAdventureAttr(a, true);
            }
        }

        /// <summary>
        /// 收藏品属性
        /// </summary>
        public static void RefreshNormalAttr(this CollectionEns self, int[] attrIds, int upLevel, bool reset = false)
        {
            // Each id in the array is looked up in CollectionAttrConfigCategory and applied on its
            // own.
            foreach (int collAttrId in attrIds)
            {
                CollectionAttrConfig collAttrConfig = CollectionAttrConfigCategory.Instance.Get(collAttrId);
                // A positive upLevel switches from the flat Value to Grow × upLevel. An upLevel of
                // 0 or less always uses Value.
                Fix64 value = upLevel > 0 ? (collAttrConfig.Grow * upLevel) : collAttrConfig.Value;

                // Condition attributes are scaled by a multiplier from GlobalAttrHelper, which
                // uses the collection's owner, the condition requirement and a limit that depends
                // on Star. Example: a value of 5 with times 4 becomes 20. The multiplier is also
                // stored on the collection as the condition level.
                if (collAttrConfig.Type == ArtifactAttrType.Condition)
                {
                    GlobalAttrRequire require = CollectionConditionConfigCategory.Instance.GetCollectionCondition(collAttrConfig.Cond);
                    int times = SingleComponent<GlobalAttrHelper>.Instance.GetMultiply(self.Domain, require, collAttrConfig.Require, collAttrConfig.GetLimit(self.Star));
                    value *= times;
                    self.SetConditionLevel((int)require, times);
                }
                // Attributes that are not player attributes are skipped without any error. Player
                // attributes are logged under the collection label with magic type 3.
                if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(collAttrConfig.Attr))
                {
                    self.Domain.ProfitData.RefreshAttr(collAttrConfig.Attr, value, collAttrConfig.Item, "收藏品属性", 3, false);
                }
            }
        }

        public static void RefreshAdventureAttr(this Role role, AdventureConfig config, bool reset = false)
        {
            var attrs = config.GetAttrs();
            // A tier with a null or empty attribute list changes nothing.
            if (attrs == null || attrs.Count <= 0)
                return;

            ProfitData proData = role.ProfitData;
            foreach (AttrInfo info in attrs)
            {
                // Each adventure attribute is applied under the adventure label with magic type 0,
                // and the caller's reset flag is passed through.
                proData.RefreshAttr(info, "冒险家属性", 0, reset);
            }
        }

        /// <summary>
        /// 刷新芯片属性
        /// </summary>
        public static void ResetPowerChipAttr(this Role self)
        {
            // Applies every chip level from 1 up to the current level. Levels with no config are
            // skipped. Unlike RefreshPowerChipAttr, this path does not check for a null attribute
            // or whether it is a player attribute.
            for (int i = 1; i <= self.PowerChip.Level; i++)
            {
                PowerChipConfig config = PowerChipConfigCategory.Instance.Get(i);
                //玩家属性
                if (config != null)
                {
                    self.ProfitData.AddAttr(config.Attr, config.AttrValue);
                }
            }
        }

        public static void RefreshPowerChipAttr(this Player self, PowerChipConfig config)
        {
            self.Role.RefreshPowerChipAttr(config);
        }

        public static void RefreshPowerChipAttr(this Role self, PowerChipConfig config)
        {
            // Applies one chip level. It returns without effect when the attribute is null or is
            // not a player attribute.
            if(config.Attr == null)
            {
                return;
            }
            if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(config.Attr))
            {
                return;
            }
            self.ProfitData.AddAttr(config.Attr, config.AttrValue);
        }

        public static void RefreshPowerChipScienceAttr(this Player self, PowerChipScienceConfig config)
        {
            self.Role.RefreshPowerChipScienceAttr(config);
        }

        public static void RefreshPowerChipScienceAttr(this Role self, PowerChipScienceConfig config)
        {
            // Follows the same rules as RefreshPowerChipAttr: a null attribute or a non-player
            // attribute is ignored.
            if (config.Attr == null)
            {
                return;
            }
            if (!PlayerAttrConfigCategory.Instance.IsPlayerAttr(config.Attr))
            {
                return;
            }
            self.ProfitData.AddAttr(config.Attr, config.AttrValue);
        }

        public static void RefreshAttr(this ProfitData self, AttrInfo data, string logFrom, int magicType, bool reset = false)
        {
            // ExtBonus and ExtUnlock are special keys that act on the owning role instead of
            // adding to ProfitData. Any other key is treated as a stat.
            switch (data.Attr)
            {
                case "ExtBonus":
                    // Grants only outside a reset and only when both the value and the item id are
                    // positive. The value is truncated to its integer part for the grant amount.
                    if (!reset && data.Value > 0 && data.Item > 0)
                    {
                        self.Domain.GiveBonus(data.Item, data.Value.int_value, logFrom, magicType);
                    }
                    break;
                case "ExtUnlock":
                    // Unlocks the id held in the value, and only outside a reset. When the value
                    // is 0 or less, nothing happens.
                    if (!reset && data.Value > 0)
                    {
                        self.Domain.DoUnlock(data.Value.int_value);
                    }
                    break;
                default:
                    // The stat is added between PreRefreshSpecialAttr and RefreshSpecialAttr, so
                    // explore attributes get a balance pass before and after the change. Keys that
                    // are not player attributes are ignored.
                    if (PlayerAttrConfigCategory.Instance.IsPlayerAttr(data.Attr))
                    {
                        self.Domain.PreRefreshSpecialAttr(data.Attr);
                        self.AddAttr(data.Attr, data.Value);
                        self.Domain.RefreshSpecialAttr(data.Attr);
                    }
                    break;
            }
        }

        public static void RefreshAttr(this ProfitData self, string attr, Fix64 value, int item, string logFrom, int magicType, bool reset = false)
        {
            // Calls PreRefreshSpecialAttr before building a pooled AttrInfo, which is disposed
            // when the method ends. For player attributes, the AttrInfo overload then makes its
            // own before and after calls.
            self.Domain.PreRefreshSpecialAttr(attr);
            using AttrInfo info = AttrInfo.Create(attr, value, item, false);
            self.RefreshAttr(info, logFrom, magicType, reset);
        }

        /// <summary>
        /// 刷新特殊常规属性（加成时）
        /// </summary>
        private static void PreRefreshSpecialAttr(this Role self, string key)
        {
            // Runs ExploreBalance while the attribute still has its old value, so the balance uses
            // the value that was in effect before the change.
            if(PlayerAttrConfig.IsExploreAttrib(key))
            {
                self.ExploreBalance(true);
            }
        }

        /// <summary>
        /// 刷新特殊常规属性（加成后）
        /// </summary>
        private static void RefreshSpecialAttr(this Role self, string key)
        {
            // Runs ExploreBalance again after the change, so the next balance starts from the new
            // value.
            if (PlayerAttrConfig.IsExploreAttrib(key))
            {
                self.ExploreBalance(true);
            }
        }

        #endregion

        #region 玩家等级

        /// <summary>
        /// 角色升级事件
        /// </summary>
        public static void AfterLevelUp(this Player self, int beforeLevel)
        {
            // The caller must have already raised the level; beforeLevel is the level before the
            // gain.
            int currentLevel = self.Level;
            self.RefreshSlotUnlock(beforeLevel, currentLevel);

            // Runs once for each level gained. Going from level 4 to 6 reads EnginePistonConfig 5
            // and 6 and pushes gift type 3 for levels 5 and 6. Levels with no config still get the
            // gift push.
            for (int i = beforeLevel; i < currentLevel; i++)
            {
                EnginePistonConfig config = EnginePistonConfigCategory.Instance.Get(i + 1);
                if (config != null)
                {
                    // Item 1052 and diamonds are granted only when the config value for that level
                    // is positive.
                    if (config.Piston > 0)
                        self.GiveBonus(1052, config.Piston, "堡垒升级", 1);
                    if (config.Diamond > 0)
                        self.GiveBonus((int)CurrencyType.Diamond, config.Diamond, "堡垒升级", 1);
                }
                //送礼
                SingleComponent<GiftPackComponent>.Instance.TryPush(self.Role, 3, i + 1);
            }
            //解锁矿场
            self.Lodes.TryUnlockLode();
            //连锁许愿开启
            self.Role.RefreshChainGift(beforeLevel);
            //英雄增益
            self.Role.RefreshHeroBoost(beforeLevel);
            //出动画
            self.AddExtraMessage(30, self.Castle.IID);
            //打日志
            LogUtil.CastleLevelUp(self, beforeLevel, currentLevel);
            // These steps after the loop run once per level-up call, whatever the number of levels
            // gained. Mail checks come last so they see the final level.
            self.CheckMails(UnlockType.Level);
        }

        public static void AddExp(this Player self, long value, string logFrom, int magicType = 0)
        {
            // Forwards to Role.AddExp, which handles the log label and magic type.
            self.Role.AddExp(value, logFrom, magicType);
        }

        public static void InternalAddExp(this Player self, long value)
        {
            // A zero or negative value changes nothing and sends no message.
            if (value > 0)
            {
                self.Castle.Exp += value;
                #region Process Level Up
                int beforeLevel = self.Castle.Level;
                // Experience carries over between levels. Example: Exp 80 + 50 = 130 with NextExp
                // 100 gives one level and 30 Exp left; the loop repeats while the leftover still
                // reaches the next threshold.
                while (self.Castle.Exp >= self.NextExp)
                {
                    self.Castle.Level++;
                    self.Castle.Exp -= self.NextExp;
                    // NextExp must be refreshed for the new level inside the loop; otherwise every
                    // pass would compare against the same threshold.
                    self.RefreshNextExp(self.Castle.Level);
                }
                // Level-up side effects run only if at least one level was gained. The figure
                // level is kept equal to the castle level.
                if (self.Castle.Level > beforeLevel)
                {
                    self.Figure.Level = self.Castle.Level;
                    self.Role.UpdateTaskAppendBonus(3, self.Castle.Level);
                    self.AfterLevelUp(beforeLevel);
                    // Records how many unit slots the new level unlocks as the UnclokSite global
                    // attribute.
                    self.SetGlobalAttrRecord(GlobalAttrRequire.UnclokSite, UnitSlotConfigCategory.Instance.GetUnlockCount(self.Castle.Level, self), null);
                }
                #endregion
                // Message 31 is queued on every positive gain, with or without a level-up.
                self.AddExtraMessage(31, self.Castle.IID);
            }
        }

        #endregion

        #region 玩家资源

        #region 服务器专用

        /// <summary>
        /// The resource methods in this region only forward to Role, passing the log label and
        /// magic type unchanged.
        /// </summary>
        public static void UseGold(this Player self, int value, string logFrom)
        {
            self.Role.UseGold(value, logFrom);
        }

        public static void AddGold(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddGold(value, logFrom, magicType);
        }

        public static void UseUnitExp(this Player self, int value, string logFrom)
        {
            self.Role.UseUnitExp(value, logFrom);
        }

        public static void AddUnitExp(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddUnitExp(value, logFrom, magicType);
        }

        public static void UseDiamond(this Player self, int value, string logFrom)
        {
            self.Role.UseDiamond(value, logFrom);
        }

        public static void AddDiamond(this Player self, long value, string logFrom, int magicType = 0)
        {
            self.Role.AddDiamond(value, logFrom, magicType);
        }

        /// <summary>
        /// Forwards to Role.SetUnlock; flag defaults to true.
        /// </summary>
        public static void SetUnlock(this Player player, int id, bool flag = true)
        {
            player.Role.SetUnlock(id, flag);
        }
        
        public static void SetAllUnlock(this Player player)
        {
            player.Role.SetAllUnlock();
        }

        #endregion

        #endregion

        #region 发放背包道具/英雄碎片

        /// <summary>
        /// Forwards with the out count discarded and false as the last argument; UseItem calls the
        /// Role method directly with true.
        /// </summary>
        public static void UseBox(this Player self, int id, int amount, string logFrom, int magicType = 0)
        {
            self.Role.UseBox(id, amount, logFrom, out _, magicType, false);
        }

        /// <summary>
        /// The GiveBonus overloads differ only in how the reward is described, and each forwards to
        /// the matching Role overload.
        /// </summary>
        public static void GiveBonus(this Player self, int classId, int amount, string logFrom, int magicType = 0, long seed = 0)
        {
            self.Role.GiveBonus(classId, amount, logFrom, magicType, seed);
        }

        public static void GiveBonus(this Player self, ItemType type, int amount, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(type, amount, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, ItemType type, int classId, int amount, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(type, classId, amount, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, IList<BonusInfo> bonusInfos, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(bonusInfos, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, RewardInfo reward, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(reward, logFrom, magicType);
        }

        public static void GiveBonus(this Player self, RewardInfos rewardInfos, string logFrom, int magicType = 0)
        {
            self.Role.GiveBonus(rewardInfos, logFrom, magicType);
        }

        /// <summary>
        /// addThemeProg is forwarded unchanged to Role.CostItem.
        /// </summary>
        public static void CostItem(this Player self, int classId, int amount, string logFrom, bool addThemeProg = true)
        {
            self.Role.CostItem(classId, amount, logFrom, addThemeProg);
        }

        public static void CostEquip(this Player self, string index, int amount, string logFrom)
        {
            self.Role.CostEquip(index, amount, logFrom);
        }

        public static bool LockItem(this Player self, long iid, bool isLock)
        {
            // Looks up the id as a bag equipment first, then as a hero equipment, then as an item.
            // The first match gets the lock flag and returns true.
            EquipEns equip = self.GetBagEquip(iid);
            if (equip != null)
            {
                equip.Lock = isLock;
                return true;
            }
            HeroEquipEns hequip = self.GetHeroEquip(iid);
            if (hequip != null)
            {
                hequip.Lock = isLock;
                return true;
            }
            ItemEns item = self.GetItem(iid);
            if (item != null)
            {
                item.Lock = isLock;
                return true;
            }
            // The id matched none of the three collections, so nothing changed.
            return false;
        }

        public static DData UseItem(this Player player, int id, int count)
        {
            // A count of 0 or less is treated as a request for one use.
            if (count <= 0)
            {
                count = 1;
            }
            ItemConfig itemConfig = ItemConfigCategory.Instance.Get(id);
            if (itemConfig == null)
            {
                // Unknown item ids are rejected before anything is read or spent.
                return ResponseUtil.CommonError("Data_Error");
            }
            // Boxes of the listed types cannot be opened through this path. SpecialRandom boxes
            // have their own handler and return before the ownership check below. Other box types
            // continue to the generic handling.
            if (CompareUtil.Is(itemConfig.ItemType, ItemType.Box))
            {
                BoxGroupConfig boxConfig = BoxConfigCategory.Instance.GetConfig(id);
                switch (boxConfig.BoxType)
                {
                    case BoxType.Gift:
                    case BoxType.Removal:
                    case BoxType.Restrict:
                    case BoxType.Point:
                    case BoxType.Random:
                        return ResponseUtil.CommonError("Data_Error");
                    case BoxType.SpecialRandom:
                        return player.UseSpecialRandomBox(boxConfig, count, "打开宝箱");
                }
            }
            // The requested count must be owned. Handlers that need a multiple of it check again
            // themselves.
            if (player.GetItemNum(itemConfig.Id) < count)
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            bool canUse = false;
            DData ret = null;
            // Each handler sets canUse and can lower count to the amount that should actually be
            // charged.
            switch (itemConfig.ItemType)
            {
                case ItemType.SoulStone:
                    ret = player.UseSoulStone(itemConfig, count, out canUse, out count);
                    break;
                case ItemType.Chip:
                    ret = player.UseChip(itemConfig, count, out canUse, out count);
                    break;
                case ItemType.ShapeCard:
                    ret = player.UseShape(itemConfig, count, out canUse, out count);
                    break;
                default:
                    // Items not marked as usable leave canUse false and end in Item_Disable.
                    if (itemConfig.IsUse)
                    {
                        canUse = true;
                        int realCount = 0;
                        // Items of type Hyp go to AddRandomItem and keep the full count.
                        if (CompareUtil.Is(ItemType.Hyp, itemConfig.ItemType))
                        {
                            player.Role.AddRandomItem(id, count, "道具使用", 0);
                        }
                        else
                        {
                            // UseBox reports how many were really opened, and only that many are
                            // charged.
                            realCount = player.Role.UseBox(id, count, "打开宝箱", out _, 0, true);
                            if (realCount < count)
                            {
                                count = realCount;
                            }
                            // When nothing could be opened and the bag holds 500 or more, the
                            // result is reported as a full bag.
                            if (count == 0 && player.Role.GetUsedSpace() >= 500)
                            {
                                ret = ResponseUtil.CommonError("Bag_Full");
                            }
                        }
                    }
                    break;
            }
            // Any handler error is returned before the cost, so a failed use consumes nothing
            // here.
            if (ret != null)
            {
                return ret;
            }
            if (!canUse)
            {
                return ResponseUtil.CommonError("Item_Disable");
            }
            // A count of 0 skips CostItem entirely.
            if (count > 0)
            {
                player.CostItem(id, count, "道具使用");
            }
            return null;
        }

        private static DData UseSoulStone(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            // canUse is always true here; failures are reported through the returned error.
            canUse = true;
            int orgQ = itemConfig.Quality;
            // The unit quality is capped at 3, while the original quality still selects the stone
            // ratio and the normal pool.
            int actQ = SingleComponent<CollectionUtil>.Instance.IsQualityGreater(orgQ, 3) ? 3 : orgQ;
            // Only whole groups are used. Example: a SoulStoneCount of 10 and a request of 25
            // gives 2 units and 20 stones charged, leaving 5.
            int usedCount = count / CommonConfig.SoulStoneCount[orgQ];
            realCount = usedCount * CommonConfig.SoulStoneCount[orgQ];
            // Fewer stones than one group returns an error. realCount is already 0 at this point.
            if (usedCount <= 0)
            {
                return ResponseUtil.CommonError("Server_Error");
            }
            // The hero bag must have room before any unit is added.
            if (player.UnitContainer.GetHerosCount() >= RoleExtension.GetHeroBagLimit(player))
            {
                return ResponseUtil.CommonError("Unit_HeroBagFull");
            }
            bool isOmni = itemConfig.Id == 1810;
            List<List<int>> pools = new List<List<int>>();
            List<int> weights = new List<int>();
            List<int> cachePool = null;
            // Weights are out of 10000. Each special pool that has a positive share and a
            // non-empty pool takes its share from the normal pool's weight. The pools and weights
            // lists stay index-aligned.
            int normalProp = 10000;
            int specialProp;
            int dimmingIndex = -1;
            // Example: BlueProp 500 and SSProp 300 with both pools present leave 9200 for the
            // normal pool.
            specialProp = itemConfig.Other.QueryInt("BlueProp", 0);
            if (specialProp > 0)
            {
                cachePool = player.GetSoulStonePool(2, itemConfig.ChildType);
                if (cachePool != null && cachePool.Count > 0)
                {
                    normalProp -= specialProp;
                    weights.Add(specialProp);
                    pools.Add(cachePool);
                }
            }
            specialProp = itemConfig.Other.QueryInt("SSProp", 0);
            if (specialProp > 0)
            {
                cachePool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.SS);
                if (cachePool != null && cachePool.Count > 0)
                {
                    normalProp -= specialProp;
                    weights.Add(specialProp);
                    pools.Add(cachePool);
                }
            }
            specialProp = itemConfig.Other.QueryInt("SSSProp", 0);
            if (specialProp > 0)
            {
                cachePool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.SSS);
                if (cachePool != null && cachePool.Count > 0)
                {
                    normalProp -= specialProp;
                    weights.Add(specialProp);
                    pools.Add(cachePool);
                }
            }
            specialProp = itemConfig.Other.QueryInt("DimmingProp", 0);
            if (specialProp > 0)
            {
                cachePool = player.GetSoulStonePool(3, itemConfig.ChildType, ExDrawType.Dimming);
                if (cachePool != null && cachePool.Count > 0)
                {
                    // Stores the position of the dimming weight so the loop can turn it on or off
                    // per draw.
                    dimmingIndex = weights.Count;
                    normalProp -= specialProp;
                    weights.Add(specialProp);
                    pools.Add(cachePool);
                }
            }
            // When the special shares add up to 10000 or more, the normal pool is left out.
            if (normalProp > 0)
            {
                cachePool = GetSoulStonePool(player, orgQ, itemConfig.ChildType);
                if (cachePool != null && cachePool.Count > 0)
                {
                    weights.Add(normalProp);
                    pools.Add(cachePool);
                }
            }
            // With no usable pool at all, the call fails before any stone is spent.
            if (weights.Count == 0)
            {
                return ResponseUtil.CommonError("ItemUse_NotHero");
            }
            if (isOmni)
            {

                // Item 1810 gives a one-time guaranteed unit from SoulStoneFirstLvPool once the
                // total passed levels reach the configured stage and record 1019 is unset. That
                // unit uses up one of the groups.
                if (player.TotalPassLevel >= SingleComponent<LevelHelper>.Instance.GetTotalLevelCount(CommonConfig.SoulStoneFirstLv[0], CommonConfig.SoulStoneFirstLv[1], false) && GetRecord(player, 1019) <= 0)
                {
                    // If this was the only group, usedCount drops to 0 and the loop below does not
                    // run.
                    usedCount--;
                    int[] pool = CommonConfig.SoulStoneFirstLvPool;
                    int unitId = pool[RandomX.I.Next(pool.Length)];
                    player.AddUnit(unitId, "道具使用", 0, actQ);
                    player.AddRecord(1019, 1);
                    player.AddRecord(1020, 1);
                }
            }
            else if (itemConfig.Id == 1790 && GetRecord(player, 1021) <= 0)
            {
                // Item 1790 has its own one-time grant, taken from the SS pool and tracked by
                // record 1021.
                usedCount--;
                int unitId = player.GetFirstSpecialSoulStoneUnit(orgQ);
                player.AddUnit(unitId, "道具使用", 0, actQ);
                player.AddRecord(1021, 1);
            }
            //代码冗余 因为是候补抽卡池，所以无前置条件
            Dictionary<int, int> quality2prop = DrawUnitPropConfigCategory.Instance.GetDrawWeights(DrawUnitPropConfigCategory.Instance.MaxDrawCount, 3, DrawType.None);
            // Each remaining group yields one weighted draw: first a pool is picked, then a unit
            // from that pool.
            for (int i = 0; i < usedCount; i++)
            {
                if (isOmni && dimmingIndex >= 0 && weights.Count > dimmingIndex)
                {
                    // For item 1810, the dimming pool can be chosen only after more than 10 draws
                    // counted by record 1020 plus this loop's index, and only while SoulCount is
                    // above 10. Example: a record of 8 at i = 3 gives 11. Otherwise its weight is
                    // 0.
                    if (player.GetRecord(1020) + i > 10
                        && player.Profile.SoulCount > 10)
                    {
                        weights[dimmingIndex] = itemConfig.Other.QueryInt("DimmingProp", 0);
                    }
                    else
                    {
                        weights[dimmingIndex] = 0;
                    }
                }
                int selectedPoolIndex = RandomX.I.Select(weights);
                List<int> selectedPool = pools[selectedPoolIndex];
                // DrawHelper picks the unit inside the chosen pool using the max-count quality
                // weights computed above.
                int selected = SingleComponent<DrawHelper>.Instance.Select(player, selectedPool, null, quality2prop, ExDrawType.All, null, null, null);
                player.AddUnit(selected, "道具使用", 0, actQ);
                // Results from items 1810 and 1790 are announced through HornSoulStone.
                if (itemConfig.Id == 1810 || itemConfig.Id == 1790)
                {
                    player.HornSoulStone(selected);
                }
                //进SSS保底
                if (isOmni)
                {
                    // SoulCount resets when a Demigod or Darkin unit is drawn and goes up by one
                    // on any other unit.
                    UnitRace race = UnitConfigCategory.Instance.GetUnitRace(selected);
                    if (race == UnitRace.Demigod || race == UnitRace.Darkin)
                    {
                        player.Profile.SoulCount = 0;
                    }
                    else
                    {
                        player.Profile.SoulCount++;
                    }
                }
            }
            if (isOmni)
            {
                // Record 1020 grows by the number of loop draws. The one-time grant added its own
                // 1 earlier.
                player.AddRecord(1020, usedCount);
            }
            return null;
        }

        private static int GetFirstSoulStoneUnit(this Player player, int quality)
        {
            // Picks a uniformly random unit from the pool for the given quality with child type 0.
            List<int> pool = player.GetSoulStonePool(quality, 0);
            return pool[RandomX.I.Next(pool.Count)];
        }

        private static int GetFirstSpecialSoulStoneUnit(this Player player, int quality)
        {
            // Same as GetFirstSoulStoneUnit, but from the SS pool.
            List<int> pool = player.GetSoulStonePool(quality, 0, ExDrawType.SS);
            return pool[RandomX.I.Next(pool.Count)];
        }

        private static List<int> GetSoulStonePool(this Player player, int quality, int childType, ExDrawType exDrawType = ExDrawType.None)
        {
            // Passes whether slot 201 is unlocked as the first argument to the five-argument
            // overload.
            return GetSoulStonePool(player.IsSlotUnlock(201), quality, childType, exDrawType, player);
        }

        private static DData UseChip(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            canUse = false;
            realCount = count;
            // The chip's child type decides the behaviour. Any other chip type leaves canUse
            // false, so the item is rejected.
            ChipType chipType = (ChipType)itemConfig.ChildType;
            switch (chipType)
            {
                case ChipType.UnitChip:
                    canUse = true;
                    int itemPieceCount = SingleComponent<ItemHelper>.Instance.GetUnitPieceNum(itemConfig.Quality);
                    // count is the number of units to combine. Example: 30 pieces per unit and a
                    // count of 2 need 60 pieces, add 2 units, and charge 60.
                    realCount = itemPieceCount * count;
                    if (player.GetItemNum(itemConfig.Id) < realCount)
                    {
                        return ResponseUtil.CommonError("NotEnough_Item");
                    }
                    for (int i = 0; i < count; i++)
                    {
                        player.AddUnit(itemConfig.Compound, "使用英雄碎片");
                    }
                    break;
                case ChipType.Commercial:
                    canUse = true;
                    // Each use takes 100 chips. Example: a count of 3 needs 300 and grants 3
                    // random gold-quality EngineCoinChip items.
                    realCount = 100 * count;
                    if (player.GetItemNum(itemConfig.Id) < realCount)
                    {
                        return ResponseUtil.CommonError("NotEnough_Item");
                    }
                    for (int i = 0; i < count; i++)
                    {
                        // The pool is fetched again and a random entry is chosen on each
                        // iteration.
                        List<int> pool = ItemConfigCategory.Instance.GetItemsByQualityType(ItemType.EngineCoinChip, Quality.Gold);
                        int chipId = pool[RandomX.I.Next(pool.Count)];
                        player.GiveBonus(chipId, 1, "道具使用");
                    }
                    break;
            }
            return null;
        }

        private static DData UseShape(this Player player, ItemConfig itemConfig, int count, out bool canUse, out int realCount)
        {
            canUse = false;
            realCount = count;
            // Shape cards need unlock 6. Before that, nothing is added and nothing is charged.
            if (!player.IsUnlock(6))
            {
                return ResponseUtil.CommonError("ItemUse_BookLevel");
            }
            // Adds one shape per card used; realCount stays equal to count.
            for (int i = 0; i < count; i++)
            {
                player.ShapeContainer.AddItemShape(itemConfig.Id);
            }
            canUse = true;
            return null;
        }

        #endregion

        #region 神祗

        public static void TakeOnThrone(this Player self, int throne, int slot, long unit)
        {
            // A unit id of 0 marks an empty slot in the Units list.
            ThroneEns thr = self.Thrones.Get(throne);
            List<long> units = thr.Units;
            // A throne with no list gets one filled with empty slots, sized by the max slot for
            // the throne item's quality.
            if (units == null)
            {
                units = new List<long>();
                var lv = (int)ItemConfigCategory.Instance.GetItemQuality(throne);
                int maxSlot = ThroneStarConfigCategory.Instance.GetMaxSlot(lv);
                for (int i = 0; i < maxSlot; i++)
                {
                    units.Add(0);
                }
            }
            // A slot past the end grows the list with empty entries. Example: Count 3 and slot 5
            // append 0, 0 and then the unit at index 5.
            if (units.Count <= slot)
            {
                for (int i = units.Count; i <= slot; i++)
                {
                    units.Add(i == slot ? unit : 0L);
                }
            }
            else
            {
                units[slot] = unit;
            }
            // Assigning the list back is needed when it was created above.
            thr.Units = units;
        }

        public static void TakeOffThrone(this Player self, long unitIID, bool showBonus = false)
        {
            // Tries every throne, so the unit is removed from each throne that holds it. Each
            // per-throne error string is ignored.
            foreach (ThroneEns ens in self.Thrones.Values)
            {
                self.TakeOffThrone(ens.ClassId, unitIID, showBonus);
            }
        }

        public static string TakeOffThrone(this Player self, int throne, long unitIId, bool showBonus = false)
        {
            ThroneEns thr = self.Thrones.Get(throne);
            List<long> units = thr.Units;
            // Returns an error key when the throne has no list or does not hold the unit; null
            // means success.
            if (units == null || !units.Contains(unitIId))
            {
                return "Throne_NotEquip";
            }
            // Only the first matching slot is cleared, and the list keeps its length.
            int slot = units.IndexOf(unitIId);
            units[slot] = 0L;
            thr.Units = units;
            if (showBonus)
            {
                // With showBonus, the throne id is added to the role's pending rewards with a
                // count of 1.
                self.Role.Rewards.Add(throne, 1);
            }
            return null;
        }

        #endregion


        #region 功能开放

        public static void UseCoinBox(this Player player, int count, bool isShop)
        {
            // Each box helper gives rewards only when the computed reward list is non-empty.
            RewardInfos rewardInfos = RoleExtension.GetCoinBox(player, count, isShop);
            if (rewardInfos.Rewards.Count > 0)
            {
                player.GiveBonus(rewardInfos, "打开宝箱", 0);
            }
        }

        public static void UseUnitExpBox(this Player player, int count)
        {
            RewardInfos rewardInfos = RoleExtension.GetUnitExpBox(player, count);
            if (rewardInfos.Rewards.Count > 0)
            {
                player.GiveBonus(rewardInfos, "打开宝箱", 0);
            }
        }

        public static void UseExpBox(this Player player, int count)
        {
            RewardInfos rewardInfos = RoleExtension.GetExpBox(player, count);
            if (rewardInfos.Rewards.Count > 0)
            {
                player.GiveBonus(rewardInfos, "打开宝箱", 0);
            }
        }

        public static void UseDustBox(this Player player, int count)
        {
            RewardInfos rewardInfos = RoleExtension.GetDustBox(player, count);
            if (rewardInfos.Rewards.Count > 0)
            {
                player.GiveBonus(rewardInfos, "打开宝箱", 0);
            }
        }

        public static void SetTutorials(this Player self, string key)
        {
            // The tutorial key is mapped to its type key and marked finished only if it is not
            // finished yet.
            int typeKey = TutorialMgr.Instance.GetTypeKey(key);
            if (!self.Profile.GetTutorialFinish(typeKey))
            {
                self.Profile.SetTutorials(typeKey, true);
            }
        }

        #endregion

        #region 抽卡

        public static DData TryDraw(this Role self, DrawType drawType, int times, ref DrawParam param, string logFrom, UnitRace race = UnitRace.None)
        {
            // One generated id ties together the log lines of every card in this call.
            string drawId = RadixHelper.UID(IdGenerater.GenerateId());
            DData data = new DData();
            int[] cards = new int[times];
            ExDrawType[] exTypes = new ExDrawType[times];
            bool[] states = new bool[times];
            // Auto-dismiss is on when record 5 is set or the app runs in stress mode.
            bool autoDismiss = self.HasRecord(5) || App.Options.IsStressMode;
            ExDrawType exDrawType;
            RandomX random = RandomX.I;
            // normalTimes counts draws since the last fixed or orange-or-better result. It is
            // logged both before and after each draw.
            int normalTimes = param.NormalTimes;
            // PreDraw fills each slot with either a fixed unit id or a quality value, plus its
            // extra draw type, and returns the 1-based positions of guaranteed draws.
            DrawResult result = SingleComponent<DrawHelper>.Instance.PreDraw(ref param, cards, exTypes, drawType, random);
            // The pool dictionary is indexed by quality, so drawPool[quality] below must exist for
            // every quality produced.
            Dictionary<int, List<int>> drawPool = GetDrawPool(self.IsSlotUnlock(201), race);
            Dictionary<int, int> quality2prop = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, drawType);
            // Wish data exists only for default draws. The two out dictionaries are pooled and
            // released after the loop.
            int[] wishCards = GetDrawWishCards(self, drawType, race, out Dictionary<int, int> quality2num, out Dictionary<int, int> id2quality);
            Dictionary<int, int> drawnCounts = null;
            for (int i = 0; i < times; i++)
            {
                int index = i + 1;
                // A draw is flagged as guaranteed when its 1-based position equals any guarantee
                // position PreDraw reported.
                bool isGuard = index == result.GuardSpecial || index == result.GuardNormal || index == result.OrangeSSS || index == result.Dimming || index == result.OrangeSS;
                // drawTimes holds the count before this draw; the counter is then incremented and
                // may be reset to 0 below.
                int drawTimes = normalTimes++;
                exDrawType = exTypes[i];
                int unitId = 0;
                int quality = 0;
                // Values above 66 are treated as unit ids and taken directly; smaller values are
                // qualities to resolve.
                bool isFixed = cards[i] > 66;
                if (isFixed)
                {
                    normalTimes = 0;
                    unitId = cards[i];
                    quality = UnitConfigCategory.Instance.GetUnitQuality(unitId);
                }
                else
                {
                    quality = cards[i];
                    // SpecialDraw may resolve the unit itself and may change the quality and the
                    // extra draw type through ref.
                    unitId = SpecialDraw(self, drawType, ref exDrawType, ref quality, times, index, random, UnitRace.None);
                    // For orange or better, the order is the special draw, then the wish cards,
                    // then the pool with param.ExtProps. If all return 0, an error is logged and
                    // the quality drops to 2.
                    if (QualityExtension.IsQualityGreaterOrEqual(quality, Quality.Orange))
                    {
                        normalTimes = 0;
                        if (unitId == 0)
                        {
                            unitId = DrawWishCard(self, drawType, exDrawType, times, index, quality, quality2num, id2quality, random);
                        }
                        if (unitId == 0)
                        {
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, drawPool[quality], drawnCounts, quality2prop, exDrawType, random, null, param.ExtProps);
                        }
                        if (unitId == 0)
                        {
                            Log.Error($"***{drawType}没有{(Quality)quality}卡池***");
                            quality = 2;
                        }
                    }
                    // Anything still unresolved tries the wish cards and then the pool for its
                    // current quality, without ExtProps.
                    if (unitId == 0)
                    {
                        unitId = DrawWishCard(self, drawType, exDrawType, times, index, quality, quality2num, id2quality, random);
                        if (unitId == 0)
                        {
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, drawPool[quality], drawnCounts, quality2prop, exDrawType, random, null, null);
                        }
                    }
                    // drawnCounts is tracked only for multi-draws and is passed to later
                    // selections in the same call.
                    if (times > 1)
                    {
                        if (drawnCounts == null)
                        {
                            drawnCounts = Pools.GetDict<int, int>();
                        }
                        ETModel.CollectionHelper.AddValue(drawnCounts, unitId, 1);
                    }
                }
                // The slot now holds a unit id in every case, replacing the quality value.
                cards[i] = unitId;
                // The new-unit flag is read before the unit is granted, so it reflects ownership
                // before this draw.
                states[i] = !self.HasRecord(1509, unitId);
                if (UnitConfigCategory.Instance.Get(unitId)?.IsSSS() ?? false)
                {
                    self.AddRecord(1083, 1);
                }
                if (unitId > 0)
                {
                    bool dismissed = false;
                    // With auto-dismiss, a quality of 0 is dismissed immediately. Other qualities
                    // are skipped only in stress mode; otherwise the unit is granted.
                    if (autoDismiss)
                    {
                        if (quality == 0)
                        {
                            dismissed = true;
                            self.AutoDimissUnit(unitId, quality, logFrom);
                        }
                        else
                        {
                            dismissed = App.Options.IsStressMode;
                        }
                    }
                    if (!dismissed)
                    {
                        self.GiveBonus(unitId, 1, logFrom, 1);
                    }
                    AfterDraw(self, drawType, exDrawType, unitId, UnitRace.None);
                }
                // ThemeDraw announces only the special card. Other horn types announce only draws
                // that were not fixed.
                switch (param.HornType)
                {
                    case HornType.None:
                        break;
                    case HornType.ThemeDraw:
                        if (unitId == param.SpecialCard)
                        {
                            ServerHorn(self.Player, param.HornType, new object[] { self.Name, unitId, (int)drawType });
                        }
                        break;
                    default:
                        if (!isFixed)
                        {
                            HornDraw(self.Player, param.HornType, self.Name, (int)drawType, unitId, quality, false);
                        }
                        break;
                }
                // Each draw is logged with its position, guarantee flag and the counter before and
                // after the draw.
                TA.LogDraw(self.Player, drawId, param.LogCamp, times, wishCards, index, unitId, isGuard, drawTimes, normalTimes, param.IsFree);
            }
            // The pooled dictionaries are returned only after the loop that uses them.
            Pools.Release(drawnCounts);
            Pools.Release(id2quality);
            Pools.Release(quality2num);
            // Score draws do not count toward the DrawUnit global attribute.
            if (drawType != DrawType.Score)
            {
                AddGlobalAttrRecord(self.Player, GlobalAttrRequire.DrawUnit, times, null);
            }
            // The response carries the unit ids, the new-unit flags and the exported bonuses.
            data.Set("cards", cards);
            data.Set("states", states);
            data.Set("dimiss", self.ExportBonus());
            return data;
        }

        private static int[] GetDrawWishCards(Role self, DrawType drawType, UnitRace race, out Dictionary<int, int> quality2num, out Dictionary<int, int> id2quality)
        {
            quality2num = null;
            id2quality = null;
            // Only the default draw type uses wishes; every other type returns null with both
            // dictionaries null.
            if (drawType != default(DrawType))
            {
                return null;
            }
            int[] wishs = self.DrawInfo.GetRaceWishs((int)race);
            if (wishs != null)
            {
                // Wish ids with no unit config are skipped. For the rest, the count per quality
                // and the quality of each id are recorded.
                foreach (int id in wishs)
                {
                    UnitConfig unitConfig = UnitConfigCategory.Instance.Get(id);
                    if (unitConfig == null)
                        continue;
                    // The dictionaries are taken from the pool only on the first valid wish, so
                    // they stay null when there is none.
                    if (quality2num == null)
                    {
                        quality2num = Pools.GetDict<int, int>();
                    }
                    ETModel.CollectionHelper.AddValue(quality2num, unitConfig.Quality, 1);
                    if (id2quality == null)
                    {
                        id2quality = Pools.GetDict<int, int>();
                    }
                    id2quality[id] = unitConfig.Quality;
                }
            }
            // Returns the wish array unchanged, including any ids skipped above.
            return wishs;
        }

        #endregion
    }
}
