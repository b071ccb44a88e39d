/*
 * Server handlers for equipment requests, plus factory helpers for equipment entities. Each CMD_
 * method reads its arguments from the request DData, checks them, and changes the player's bag or
 * a unit's equipment. It then refreshes task progress and queues HeroData or RefreshItem extra
 * messages for the client, and rebuilds equipment resonance when the resonance info reports the
 * unit. Take-on handlers compare the unit's equipment group skills before and after the change and
 * return the newly reached ones. Upgrade handlers accept an equip from the bag or from a hero, and
 * when it is worn they refresh the wearer's equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class EquipEnsExtension
    {
        /// <summary>
        /// Builds a DData from the entity's read-only data without the num field, leaving the
        /// entity itself unchanged by the Remove.
        /// </summary>
        public static DData GetBagData(this EquipEns self)
        {
            var data = new DData(self.GetReadOnlyData());
            data.Remove("num");
            return data;
        }

        #region 请求响应
        /// <summary>
        /// Puts one bag equip on a unit and reports any group skills this change unlocks.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_TAKEON(Player player, DData args)
        {
            long uId = args.QueryLong("uid");
            long eId = args.QueryLong("eid");

            var unit = player.GetUnit(uId);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");

            // Only a bag equip with a positive Amount can be put on.
            var bagEquip = player.GetBagEquip(eId);
            if (bagEquip == null || bagEquip.Amount <= 0)
                return ResponseUtil.CommonError("Item_NoExist");

            // Group skills are sampled before TakeOnEquip so the later comparison sees only what
            // this change unlocked.
            var equips = unit.GetEquipIIDs();
            var rawSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, equips);
            player.TakeOnEquip(unit, bagEquip);
            player.AddExtraMessage(MsgType.HeroData, unit.IID);

            player.Role.RefreshTaskProg(TaskType.EquipEnhance);//装备强化
            player.Role.RefreshTaskProg(TaskType.EquipStar);//装备强化

            //强制刷新下
            if (player.ResonanceInfo.CheckResonanceUnit(unit.IID))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            //计算新成就的装备技能
            equips = unit.GetEquipIIDs();
            var newSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, equips);
            // The response key s lists newly reached skill IDs, and is empty when none were
            // reached.
            var toastSkills = CheckNewSkills(rawSkills, newSkills);


            var resp = new DData();
            resp.Set("s", toastSkills);
            return resp;
        }
        /// <summary>
        /// Removes one worn equip. Unlike take-on, there is no skill comparison, so the reply is
        /// plain success.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_TAKEOFF(Player player, DData args)
        {
            long uId = args.QueryLong("uid");
            long eId = args.QueryLong("eid");

            var unit = player.GetUnit(uId);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");
            var bodyEquip = player.GetHeroEquip(eId);
            if (bodyEquip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            player.TakeOffEquip(eId);
            player.AddExtraMessage(MsgType.HeroData, unit.IID);

            //助战任务刷新
            player.Role.RefreshTaskProg(TaskType.EquipEnhance);//装备强化
            player.Role.RefreshTaskProg(TaskType.EquipStar);//装备强化

            //强制刷新下
            if (player.ResonanceInfo.CheckResonanceUnit(uId))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }
            return await ResponseUtil.SuccessTask();
        }
        /// <summary>
        /// Puts a list of bag equips on one unit in a single request.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ONEEQUIP(Player player, DData args)
        {
            long uId = args.QueryLong("uid");
            // iids is a list; entries missing from the bag or with no Amount are skipped without
            // failing the request.
            var eIds = args.QueryLongList("iids");
            var unit = player.GetUnit(uId);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");
            var equips = unit.GetEquipIIDs();
            // Snapshot taken once before the whole batch, so the reply covers skills unlocked by
            // all equips together.
            var rawSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, equips);

            foreach (var iid in eIds)
            {
                var bagEquip = player.GetBagEquip(iid);
                if (bagEquip == null || bagEquip.Amount <= 0) continue;
                player.TakeOnEquip(unit, bagEquip);
            }
            player.AddExtraMessage(MsgType.HeroData, unit.IID);

            player.Role.RefreshTaskProg(TaskType.EquipEnhance);//装备强化
            player.Role.RefreshTaskProg(TaskType.EquipStar);//装备强化

            //计算新成就的装备技能
            equips = unit.GetEquipIIDs();
            var newSkills = EquipGroupSkillConfigCategory.Instance.GetEquipGroupSkills(player, equips);
            var toastSkills = CheckNewSkills(rawSkills, newSkills);

            var resp = new DData();
            resp.Set("s", toastSkills);

            //强制刷新下
            if (player.ResonanceInfo.CheckResonanceUnit(uId))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }

            return resp;
        }
        /// <summary>
        /// Takes every equip off the unit.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ONEDISEQUIP(Player player, DData args)
        {
            long uId = args.QueryLong("uid");
 

            var unit = player.GetUnit(uId);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");
            var equips = unit.GetEquipIIDs();
            // Only IDs found as hero equips with IsEquip set are removed.
            foreach (var iid in equips)
            {
                var bagEquip = player.GetHeroEquip(iid);
                if (bagEquip == null) continue;
                if (bagEquip.IsEquip) player.TakeOffEquip(iid);
            }
            player.AddExtraMessage(MsgType.HeroData, unit.IID);
            //助战任务刷新
            player.Role.RefreshTaskProg(TaskType.EquipEnhance);//装备强化
            player.Role.RefreshTaskProg(TaskType.EquipStar);//装备强化
            //刷新副本共鸣是否
            if (player.ResonanceInfo.UnitInResonance(uId))
            {
                player.ResonanceInfo.RefreshEquipResonance();
            }
            return await ResponseUtil.SuccessTask();
        }
        /// <summary>
        /// Moves a worn equip from its current wearer to the requested unit.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_EQUIPCHANGE(Player player, DData args)
        {
            long uId = args.QueryLong("uid");
            long eId = args.QueryLong("eid");
            var unit = player.GetUnit(uId);
            if (unit == null)
                return ResponseUtil.CommonError("Unit_NoFound");
            var hEquip = player.GetHeroEquip(eId);
            if (hEquip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            var item = ItemConfigCategory.Instance.Get(hEquip.ClassId);
            // The slot flag is 1 shifted by the item's ChildType, so ChildType 2 gives flag 4.
            var equipType = (EquipType)(1 << item.ChildType);
            var oldEquip = unit.GetEquip(equipType);
            // eUnit is the unit currently wearing the requested equip.
            var eUnit = player.GetUnit(hEquip.Equiper);
            // If the target already has an equip in that slot, the two units trade equips and the
            // Equiper fields are swapped so each equip points at its new wearer. Otherwise the
            // requested equip just moves over and the old wearer's slot is emptied.
            if (oldEquip > 0)
            {
                //有装备
                var oEquip = player.GetHeroEquip(oldEquip);
                unit.SetEquip(equipType, 0);
                oEquip.Equiper = hEquip.Equiper;
                hEquip.Equiper = unit.IID;
                eUnit.SetEquip(equipType, oEquip.IID);
                unit.SetEquip(equipType, hEquip.IID);
            }
            else
            {
                unit.SetEquip(equipType, 0);
                eUnit.SetEquip(equipType, 0);
                hEquip.Equiper = unit.IID;
                unit.SetEquip(equipType, hEquip.IID);
            }
            player.AddExtraMessage(MsgType.HeroData, unit.IID);
            // Both units are pushed to the client because both changed.
            player.AddExtraMessage(MsgType.HeroData, eUnit.IID);
            //助战任务刷新
            player.Role.RefreshTaskProg(TaskType.EquipEnhance);//装备强化
            player.Role.RefreshTaskProg(TaskType.EquipStar);//装备强化

            //强制刷新下
            if (player.ResonanceInfo.CheckResonanceUnit(uId) || player.ResonanceInfo.CheckResonanceUnit(eUnit.IID))
            {
                // The resonance rebuild runs if either unit is reported.
                player.ResonanceInfo.RefreshEquipResonance();
            }
            return await ResponseUtil.SuccessTask();
        }
        /// <summary>
        /// Breaks down a whole bag stack into materials.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_DECOMPOSE(Player player, DData args)
        {
            long iid = args.QueryLong("iid");
            var equip = player.GetBagEquip(iid);
            if (equip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            var item = ItemConfigCategory.Instance.Get(equip.ClassId);
            var equipType = (EquipType)(1 << item.ChildType);
            // The yield is computed, and the log written, before CostEquip removes the equip.
            var ret = EquipHelper.GetEquipDecompose(equip, equipType, true);
            TA.LogEquipDecompose(player, equip);
            //扣除装备
            player.CostEquip(equip.Index, equip.Amount, "装备分解");
            //给予材料
            player.GiveBonus(ret, "装备分解");

            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Breaks down every bag equip at or below the requested quality and pays one combined
        /// grant.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ALLDECOMPOSE(Player player, DData args)
        {
            Quality quality = (Quality)args.QueryInt("quality");
            List<EquipEns> list = new List<EquipEns>();
            // Candidates are gathered first and spent in a second loop, so Equips is not changed
            // while it is being enumerated.
            foreach (EquipEns equip in player.Equips.Values)
            {
                var rawQuality = ItemConfigCategory.Instance.GetItemQuality(equip.ClassId);
                if (rawQuality.IsSmallerOrEqual(quality)) list.Add(equip);
            }

            int addGold = 0;
            foreach (var equip in list)
            {
                var equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
                var equipQuality = ItemConfigCategory.Instance.GetItemQuality(equip.ClassId);
                // Each equip is worth its exp times its Amount: exp 30 with Amount 2 adds 60 to
                // the single grant of item 1214.
                var exp = EquipLevelConfigCategory.Instance.GetEquipExp(player, equipType, equip.Level, equipQuality, equip.Exp);
                addGold += exp * equip.Amount;
                player.CostEquip(equip.Index, equip.Amount, "装备一键分解");
                TA.LogEquipDecompose(player, equip);
            }
            // Nothing is granted when the total is 0.
            if (addGold > 0)
                player.GiveBonus(1214, addGold, "装备一键分解");
            return await ResponseUtil.SuccessTask();
        }
        /// <summary>
        /// Composes amount copies of one equip from its pieces.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_COMPOSE(Player player, DData args)
        {
            int equip = args.QueryInt("item");
            int amount = args.QueryInt("amount");
            // CheckEquipCompose returns an error key or null, and every check is left to it.
            var msg = EquipHelper.CheckEquipCompose(player, equip, amount);
            if (msg != null) return ResponseUtil.CommonError(msg);
            var cfg = EquipComposeConfigCategory.Instance.Get(equip);
            // Each result costs cfg.Gold and 3 pieces of cfg.Item, so amount 4 costs 12 pieces and
            // 4 × Gold.
            var costGold = cfg.Gold * amount;
            var needCnt = 3 * amount;
            var item = player.GetEquip(cfg.Item);
            player.UseGold(costGold, "装备合成");
            player.CostEquip(item.Index, needCnt, "装备合成");
            player.GiveBonus(equip, amount, "装备合成");
            player.Role.AddTaskRecord(TaskType.EquipCompose, amount);

            return await ResponseUtil.SuccessTask();
        }



        /// <summary>
        /// Composes, for each slot type matching the request, as many equips as pieces and gold
        /// allow.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_ALLCOMPOSE(Player player, DData args)
        {
            // type is read as an EquipType flag, and CompareUtil.Is tests each equip's slot flag
            // against it.
            EquipType equipType = args.QueryEnum<EquipType>("type");
            var allEquips = ItemConfigCategory.Instance.GetItemsByType(ItemType.Equip);

            var resp = new DData();
            RewardInfos reward = new RewardInfos();

            foreach (var equip in allEquips)
            {
                var equipItem = ItemConfigCategory.Instance.Get(equip);
                // Only qualities from Blue up to, but not including, Gold are composed.
                if (equipItem.Quality.IsQualitySmaller(Quality.Blue) || equipItem.Quality.IsQualityGreaterOrEqual(Quality.Gold))
                    continue;//不满足品质
                if (!CompareUtil.Is(equipType, (EquipType)(1 << equipItem.ChildType)))
                    continue;//装备类型不满足
                var cfg = EquipComposeConfigCategory.Instance.Get(equip);
                var piece = player.GetEquip(cfg.Item);
                if ((piece?.Amount ?? 0) <= 0)
                    continue;//没有碎片
                // The count is limited first by pieces at 3 each, then by gold: 10 pieces with
                // gold for 2 gives min(3, 2) = 2.
                int compCnt = piece.Amount / 3;
                if (compCnt <= 0)
                    continue;//数量不满足
                // Gold is read after earlier loop iterations have spent theirs, so equips later in
                // the list get what is left.
                compCnt = (int)System.Math.Min(compCnt, player.Profile.Gold / cfg.Gold);
                if (compCnt <= 0)
                    continue;//碎片最大消耗金币满足
                // reward records pieces spent as negative and equips made as positive, and is
                // exported under bonus for the client.
                reward.Add(cfg.Item, -3 * compCnt);

                var costGold = cfg.Gold * compCnt;
                var needCnt = 3 * compCnt;
                player.UseGold(costGold, "装备一键合成");
                player.CostEquip(piece.Index, needCnt, "装备一键合成");
                player.GiveBonus(equip, compCnt, "装备一键合成", 1);
                reward.Add(equip, compCnt);
                player.Role.AddTaskRecord(TaskType.EquipCompose, compCnt);
            }
            resp.Add("bonus", reward.Export(true));
            return resp;
        }
        /// <summary>
        /// Feeds exp materials into an equip's level, capped by its refine level.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_STRENGTH(Player player, DData args)
        {
            long iid = args.QueryLong("e");

            // items maps material item ID to count.
            var mats = args.Query<Dictionary<int, long>>("items");
            EquipEns equip = player.GetEquip(iid);
            if (equip == null) equip = player.GetHeroEquip(iid);
            if (equip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            // Only the msg part of the check result is used.
            var strengthError = EquipHelper.CheckEquipStrength(player, mats, equip);
            if (strengthError.msg != null) return ResponseUtil.CommonError(strengthError.msg);
            int orgLv = equip.Level;
            long expAdd = 0;
            long goldCost = 0;
            // Exp and gold are summed over the materials. Two of a material worth 50 exp and 10
            // gold, plus one worth 200 and 40, give 300 exp and 60 gold.
            foreach (var mat in mats)
            {
                EquipExpConfig ec = EquipExpConfigCategory.Instance.Get(mat.Key);
                expAdd += ec.Exp * mat.Value;
                goldCost += ec.Gold * mat.Value;
            }
            var equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // The level cap comes from the refine config at the equip's current SLevel.
            var limit = EquipRefineConfigCategory.Instance.GetConfig(equipType, equip.SLevel).MaxLevel;
            equip.Exp += Convert.ToInt32(expAdd);
            var needExp = EquipLevelConfigCategory.Instance.GetLevelExp(equipType, equip.Level + 1);
            // Levels rise while exp covers the next level's need, with each cost subtracted,
            // stopping at the cap. Exp 250 with needs 100 then 120 gives two levels and 30 left.
            while (equip.Exp >= needExp)
            {
                equip.Level++;
                equip.Exp = equip.Exp - needExp;
                needExp = EquipLevelConfigCategory.Instance.GetLevelExp(equipType, equip.Level + 1);
                if (equip.Level >= limit) break;
            }
            //返还经验
            if (equip.Level >= limit)
            {
                // At the cap, leftover exp is refunded as materials plus their gold, walking
                // s_Mats from its last entry. With 130 left and the last two entries worth 100 and
                // 10, the refund is one of the first and three of the second.
                var remainExp = equip.Exp;

                for (int i = EquipHelper.s_Mats.Length - 1; i >= 0; i--)
                {
                    var ec = EquipExpConfigCategory.Instance.Get(EquipHelper.s_Mats[i]);
                    int maxCnt = remainExp / ec.Exp;
                    if (maxCnt > 0)
                    {
                        player.GiveBonus(EquipHelper.s_Mats[i], maxCnt, "装备强化返还");
                        player.GiveBonus((int)CurrencyType.Gold, maxCnt * ec.Gold, "装备强化返还");
                        remainExp -= (ec.Exp * maxCnt);
                    }
                    if (remainExp <= 0)
                        break;
                }
                // Exp that cannot be refunded as a whole material stays on the equip.
                if (remainExp >= 0)
                    equip.Exp = remainExp;
                else
                    equip.Exp = 0;

            }
            // Materials and gold are charged after the upgrade, from the totals summed above.
            foreach (var mat in mats)
                player.CostItem(mat.Key, Convert.ToInt32(mat.Value), "装备强化");
            player.UseGold(Convert.ToInt32(goldCost), "装备强化");
            if (equip.IsEquip)
            {
                // The wearer's IID is read from the er field.
                var unitId = equip.GetLong("er");
                var unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MsgType.HeroData, unitId);
                if (player.ResonanceInfo.CheckResonanceUnit(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            TA.LogEquipOper(player, equip, EquipOperType.Strength, orgLv, equip.Level);
            //其他通用
            player.Role.AddDailyTaskProg(DailyTaskType.Strength, 1);
            // Counts one strengthen action toward daily tasks, records, theme and global
            // attributes, however many levels were gained.
            player.AddRecord(RecordType.AccumulateStrengthEquipCount, 1);
            player.Role.AddThemeProg(ThemeType.StarHarbor, 1);
            player.AddGlobalAttrRecord(GlobalAttrRequire.StrengthEquip, 1);
            player.AddExtraMessage(MsgType.RefreshItem, equip.IID);
            // Keeps the highest equip level reached for the task record.
            player.Role.SetTaskMaxRecord(TaskType.EquipStrengthLevel, equip.Level);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Raises an equip's star by one.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_STARUP(Player player, DData args)
        {
            long iid = args.QueryLong("e");
            EquipEns equip = player.GetEquip(iid);
            if (equip == null) equip = player.GetHeroEquip(iid);
            if (equip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            var error = EquipHelper.CheckEquipStarUp(player, equip);
            if (error != null) return ResponseUtil.CommonError(error);

            // The cost is the equip's own piece item, with the count taken from the star config at
            // the current star.
            var preChip = ItemHelper.GetPieceId(equip.ClassId);
            var equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            var starCfg = EquipStarConfigCategory.Instance.GetConfig(equipType, equip.Star);
            player.CostItem(preChip, starCfg.Chip, "装备升星");

            int orgLv = equip.Star;
            equip.Star += 1;
            if (equip.IsEquip)
            {
                var unitId = equip.GetLong("er");
                var unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MsgType.HeroData, unitId);
                if (player.ResonanceInfo.CheckResonanceUnit(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            TA.LogEquipOper(player, equip, EquipOperType.Star, orgLv, equip.Star);
            player.AddExtraMessage(MsgType.RefreshItem, equip.IID);
            return await ResponseUtil.SuccessTask();
        }

        /// <summary>
        /// Raises an equip's refine level by one.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_REFINE(Player player, DData args)
        {
            long iid = args.QueryLong("e");
            EquipEns equip = player.GetEquip(iid);
            if (equip == null) equip = player.GetHeroEquip(iid);
            if (equip == null)
                return ResponseUtil.CommonError("Item_NoExist");
            var error = EquipHelper.CheckEquipRefine(player, equip);
            if (error != null) return ResponseUtil.CommonError(error);

            var equipType = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // Up to three item costs come from the refine config at the current SLevel; an item ID
            // of 0 or less means no cost in that slot.
            var refineCfg = EquipRefineConfigCategory.Instance.GetConfig(equipType, equip.SLevel);
            //消耗
            if (refineCfg.Item1 > 0)
                player.CostItem(refineCfg.Item1, refineCfg.ItemCount1, "装备精炼");
            if (refineCfg.Item2 > 0)
                player.CostItem(refineCfg.Item2, refineCfg.ItemCount2, "装备精炼");
            if (refineCfg.Item3 > 0)
                player.CostItem(refineCfg.Item3, refineCfg.ItemCount3, "装备精炼");

            int orgLv = equip.SLevel;
            equip.SLevel += 1;
            if (equip.IsEquip)
            {
                var unitId = equip.GetLong("er");
                var unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MsgType.HeroData, unitId);
                if (player.ResonanceInfo.CheckResonanceUnit(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            TA.LogEquipOper(player, equip, EquipOperType.Refine, orgLv, equip.SLevel);
            player.AddExtraMessage(MsgType.RefreshItem, equip.IID);
            return await ResponseUtil.SuccessTask();
        }


        //觉醒装备
        public static async ETTask<DData> CMD_EQUIP_AWAKE(Player player, DData args)
        {
            long iId = args.QueryLong("e");
            var mats = args.Query<Dictionary<int, long>>("items");
            EquipEns equip = player.GetEquip(iId);
            if (equip == null) equip = player.GetHeroEquip(iId);
            if (equip == null)
                return ResponseUtil.CommonError("Item_NoExist");

            var eItem = ItemConfigCategory.Instance.Get(equip.ClassId);

            var equipType = (EquipType)(1 << eItem.ChildType);

            // Two caps apply: the global MaxAwake, and the limit tied to the current star.
            if (equip.Awake >= EquipAwakeConfigCategory.Instance.MaxAwake)
                return ResponseUtil.CommonError("Equip_Awake_Max");
            if (equip.Awake >= EquipStarConfigCategory.Instance.GetStarLimitLevel(equipType, equip.Star))
                return ResponseUtil.CommonError("Equip_Awake_LimitLevel");

            var result = EquipHelper.CheckEquipAwake(player, mats, equip);
            if (result.msg != null)
                return ResponseUtil.CommonError(result.msg);
            int orgLv = equip.Awake;

            // Awake 0 is the unlock step, paid in equips; later levels are fed exp from materials.
            if (equip.Awake > 0)
            {
                long expAdd = 0;
                foreach (var mat in mats)
                {
                    EquipExpConfig ec = EquipExpConfigCategory.Instance.Get(mat.Key);
                    expAdd += ec.Exp * mat.Value;
                }
                var limit = Math.Min(EquipStarConfigCategory.Instance.GetStarLimitLevel(equipType, equip.Star), EquipAwakeConfigCategory.Instance.MaxAwake);
                equip.AwakeExp += Convert.ToInt32(expAdd);
                var needExp = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1).Exp;
                // The cap is tested before and after each level so that needExp is never fetched
                // past the limit.
                while (equip.AwakeExp >= needExp)
                {
                    //满了直接跳出
                    if (equip.Awake >= limit) break;
                    equip.Awake++;
                    equip.AwakeExp = equip.AwakeExp - needExp;
                    if (equip.Awake >= limit) break;
                    needExp = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1).Exp;
                }
                //觉醒上限时 剩余的转变为材料
                if (equip.Awake >= limit && equip.AwakeExp > 0)
                {
                    var oldExp = equip.AwakeExp;
                    equip.AwakeExp = 0;
                    EquipExpConfig ec = EquipExpConfigCategory.Instance.Get(1306);//经验碎片1
                    // Leftover exp is rounded up to whole pieces of item 1306: 250 left at 100 per
                    // piece gives 3.
                    var res1Cnt = oldExp / ec.Exp + (oldExp % ec.Exp > 0 ? 1 : 0);
                    player.GiveBonus(1306, res1Cnt, "装备觉醒");
                }

                //消耗素材
                foreach (var it in mats)
                {
                    // Materials can be equips or items; equips are spent by bag index.
                    if (ItemConfigCategory.Instance.GetItemType(it.Key) == ItemType.Equip)
                    {
                        //装备消耗
                        var iEquip = player.GetItemOrEquip(it.Key);
                        player.CostEquip(iEquip.Index, Convert.ToInt32(it.Value), "装备觉醒");
                    }
                    else
                    {
                        //道具消耗
                        player.CostItem(it.Key, Convert.ToInt32(it.Value), "装备觉醒");
                    }
                }
                TA.LogEquipOper(player, equip, EquipOperType.Awake, orgLv - 1, equip.Awake - 1);
            }
            else
            {
                // The unlock uses the level-1 awake config, and each listed material is charged
                // NeedEquip equips whatever count was requested.
                var awakeCfg = EquipAwakeConfigCategory.Instance.Get(equip.Awake + 1);
                equip.Awake += 1;
                foreach (var it in mats)
                {
                    var iEquip = player.GetItemOrEquip(it.Key);
                    player.CostEquip(iEquip.Index, awakeCfg.NeedEquip, "装备觉醒");
                }
                TA.LogEquipOper(player, equip, EquipOperType.Unlock, 0, 0);
            }
            if (equip.IsEquip)
            {
                var unitId = equip.GetLong("er");
                var unit = player.GetUnit(unitId);
                unit?.RefreshAllEquips();
                player.AddExtraMessage(MsgType.HeroData, unitId);
                if (player.ResonanceInfo.CheckResonanceUnit(unitId))
                {
                    player.ResonanceInfo.RefreshEquipResonance();
                }
            }
            player.AddExtraMessage(MsgType.RefreshItem, equip.IID);
            return await ResponseUtil.SuccessTask();
        }
        /// <summary>
        /// Converts 100 of an item into one of its piece item.
        /// </summary>
        public static async ETTask<DData> CMD_EQUIP_GOLDCOMPOSE(Player player, DData args)
        {
            int itemId = args.QueryInt("e");
            int num = args.QueryInt("num");
            // num is bounded so that 100 * num cannot overflow int.
            if (num <= 0 || num > int.MaxValue / 100)
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            if (!player.CheckCost(itemId, 100 * num))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }
            var pieceId = ItemHelper.GetPieceItemId(itemId);
            player.CostItem(itemId, 100 * num, "金装合成");
            player.GiveBonus(pieceId, num, "金装合成");
            return await ResponseUtil.SuccessTask();
        }
        #endregion

        /// <summary>
        /// Works on two maps from skill group to count. A group new to the map reports Skill1 and
        /// Skill2 for each threshold it reaches. A group already present reports only thresholds
        /// crossed by this change, e.g. with Need1 2 and Need2 4, a count going from 1 to 4 reports
        /// Skill2, then Skill1. Groups that lost count report nothing.
        /// </summary>
        private static List<int> CheckNewSkills(Dictionary<int, int> rawSkills, Dictionary<int, int> newSkills)
        {
            var resp = new List<int>();
            foreach (var item in newSkills)
            {
                var group = EquipGroupSkillConfigCategory.Instance.Get(item.Key);
                if (rawSkills.ContainsKey(item.Key))
                {
                    if (item.Value > rawSkills[item.Key] && rawSkills[item.Key] < group.Need2)
                    {
                        if (item.Value >= group.Need2) resp.Add(group.Skill2);
                        if (rawSkills[item.Key] < group.Need1 && item.Value >= group.Need1) resp.Add(group.Skill1);
                    }
                }
                else
                {
                    if (item.Value >= group.Need1) resp.Add(group.Skill1);
                    if (item.Value >= group.Need2) resp.Add(group.Skill2);
                }
            }
            return resp;
        }

        public static int GetQuality(this EquipEns self)
        {
            var config = ItemConfigCategory.Instance.Get(self.ClassId);
            // Returns 0 when the class has no item config.
            return config?.Quality ?? 0;
        }
        #region 生成
        /// <summary>
        /// Bag equips get their key from RadixHelper.UID(classId), while hero and resonance equips
        /// are created with an empty key and tied to a wearer through Equiper.
        /// </summary>
        public static EquipEns GenerateEquips(int classId)
        {
            DData data = new DData();
            data.Set("ClassId", classId);
            return EquipEns.Create(null, RadixHelper.UID(classId), data);
        }

        public static HeroEquipEns GenerateHeroEquip(long unitIID, int classId)
        {

            DData data = new DData();
            data.Set("ClassId", classId);
            var equip = HeroEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }
        
        /// <summary>
        /// This overload uses the prepared data as given and only sets Equiper.
        /// </summary>
        public static HeroEquipEns GenerateHeroEquip(long unitIID, DData data)
        {
            var equip = HeroEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }

        public static ResonanceEquipEns GenerateResonanceEquip(long unitIID, int classId)
        {

            DData data = new DData();
            data.Set("ClassId", classId);
            var equip = ResonanceEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }
        
        /// <summary>
        /// Same as the hero equip overload, for resonance equips.
        /// </summary>
        public static ResonanceEquipEns GenerateResonanceEquip(long unitIID, DData data)
        {
            var equip = ResonanceEquipEns.Create(null, string.Empty, data);
            equip.Equiper = unitIID;
            return equip;
        }

        #endregion
    }
}
