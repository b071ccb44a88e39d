/*
 * Player extension methods that change stored player state. Three DEBUG-only routines repair
 * collection, secret-map and global-record data. Unit rebirth, quality rollback and awaken reset
 * refund resources from config tables, then reset or remove the unit. Box opening swaps some of
 * the opened amount for first-open or guaranteed rewards, which are tracked in records.
 * Per-battle-type scratch data sits in self.Other under keys looked up per type; the AddBattle*
 * methods write it before a battle, the Get* methods read it, and RemoveBattle clears it. Push
 * notification times go into Redis hashes keyed by notification type, with the player Guid as the
 * field.
 */
using ETModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled away unless DEBUG is
        /// defined. The container is rebuilt only when at least one entry has an Index that is not
        /// a positive integer. After Clear, only the entries gathered in cacheRings are created
        /// again, each under the string form of its truncated UID.
        /// </summary>
        [Conditional("DEBUG")]
        public static void OrganizeArtifact(this Player self)
        {
            bool isRefresh = false;

            // Dictionary.Add throws ArgumentException if two collections truncate to the same int
            // UID.
            Dictionary<int, DData> cacheRings = new Dictionary<int, DData>();
            foreach (CollectionEns ens in self.Collections.Values)
            {
                // When parsing fails, TryParse leaves index at 0, so a non-numeric or null Index
                // takes the same path as a zero or negative one.
                int.TryParse(ens.Index, out int index);
                if (index <= 0)
                {
                    // Each entry's data is read here, before the container is cleared below.
                    cacheRings.Add((int)ens.Index.UID(), ens.GetReadOnlyData());
                    isRefresh = true;
                }
            }

            if (isRefresh)
            {
                // Clearing waits until the loop has finished, because changing the container while
                // enumerating it would throw.
                self.Collections.Clear();

                foreach (KeyValuePair<int, DData> kv in cacheRings)
                {
                    self.Collections.New(kv.Key.ToString(), kv.Value);
                }
            }
        }

        /// <summary>
        /// Compiled only in DEBUG builds. One assignment with IID 0 is enough to wipe all three
        /// secret-map stores together, so the scan stops at the first one.
        /// </summary>
        [Conditional("DEBUG")]
        public static void OrganizeSecretMap(this Player self)
        {
            bool isRefresh = false;
            foreach (SecretMapAssignEns ens in self.SecretMapAssignContainer.Values)
            {
                if (ens.IID == 0)
                {
                    isRefresh = true;
                    break;
                }
            }

            if (isRefresh)
            {
                self.SecretMapInfo.Clear();
                self.SecretMapNodeContainer.Clear();
                self.SecretMapAssignContainer.Clear();
            }
        }

        /// <summary>
        /// Compiled only in DEBUG builds. Each requirement in GlobalConstant.AttrRequires that has
        /// no positive record is rebuilt from current role state. Requirements that already hold a
        /// positive record are left unchanged.
        /// </summary>
        [Conditional("DEBUG")]
        public static void OrganizeRecord(this Player self)
        {
            foreach (GlobalAttrRequire requires in GlobalConstant.AttrRequires)
            {
                if (self.GetRecord((int)TimelessType.GlobalAttr, (int)requires) <= 0)
                {
                    int record = 0;
                    switch (requires)
                    {
                        case GlobalAttrRequire.PassSecretMap:
                            // Counts the maps whose stored FinishValue is at least 100; a missing
                            // FinishValue counts as 0.
                            DData secretMaps = self.Role.SecretMapInfo.Datas;
                            if (secretMaps != null && secretMaps.Count > 0)
                            {
                                foreach (KeyValuePair<string, object> item in secretMaps)
                                {
                                    if ((item.Value as DData).QueryInt("FinishValue", 0) >= 100)
                                    {
                                        record++;
                                    }
                                }
                            }
                            break;
                        case GlobalAttrRequire.PassChapter:
                            // The current chapter is not yet passed. Chapter 5 gives 4, and
                            // chapter 1 gives 0, which is then not stored.
                            record = self.Role.Profile.BattleChapter - 1;
                            break;
                        case GlobalAttrRequire.MaxPower:
                            // MaxPower is clamped so the cast to int cannot wrap around to a
                            // negative value.
                            record = self.Role.MaxPower > int.MaxValue ? int.MaxValue : (int)self.Role.MaxPower;
                            break;
                        case GlobalAttrRequire.PurpleCollect:
                            record = self.Role.Collections.GetQualityCount(2);
                            break;
                        case GlobalAttrRequire.OrangeCollect:
                            record = self.Role.Collections.GetQualityCount(3);
                            break;
                        case GlobalAttrRequire.RedCollect:
                            record = self.Role.Collections.GetQualityCount(4);
                            break;
                        case GlobalAttrRequire.CollectDegree:
                            record = self.Role.Profile.CollectValue;
                            break;
                        case GlobalAttrRequire.GetShape:
                            // The count is reduced by one and floored at zero. A container holding
                            // 1 shape gives 0, and 3 shapes give 2.
                            record = System.Math.Max(0, self.Role.ShapeContainer.Count - 1);
                            break;
                        case GlobalAttrRequire.PassTowerLevel:
                            // Same offset as the chapter count: tower level 10 records 9.
                            record = self.Role.Profile.TowerLevel - 1;
                            break;
                        case GlobalAttrRequire.LadderBattle:
                            record = self.Role.LadderInfo.BattleCount;
                            break;
                        case GlobalAttrRequire.GainMiner:
                            // This requirement always yields 0, so the positive-only write below
                            // never stores it here.
                            record = 0;
                            break;
                        case GlobalAttrRequire.UnclokSite:
                            record = UnitSlotConfigCategory.Instance.GetUnlockCount(self.Role.Castle.Level, self);
                            break;
                        case GlobalAttrRequire.PassLevel:
                            record = self.Role.TotalPassLevel;
                            break;
                        case GlobalAttrRequire.ReinforcementsSite:
                            // Counts how many thresholds in ReinforementLevel the total pass level
                            // has reached. The count does not depend on their order: thresholds
                            // {10, 30, 60} with level 35 give 2.
                            int level = self.Role.TotalPassLevel;
                            int length = CommonConfig.ReinforementLevel.Length;
                            for (int i = 0; i < length; i++)
                            {
                                if (level >= CommonConfig.ReinforementLevel[i])
                                {
                                    record++;
                                }
                            }
                            break;
                        case GlobalAttrRequire.LoginDay:
                            record = self.Role.Profile.LoginDays;
                            break;
                    }
                    // Only positive results are written, so a requirement that computes 0 or less
                    // stays unrecorded and is computed again on the next call.
                    if (record > 0)
                    {
                        self.SetGlobalAttrRecord(requires, record);
                    }
                }
            }
        }

        // 单位重生方法
        public static string RebirthUnit(this Player self, long unitIID, bool isRebirth = false, bool takeOffEquip = false, bool giveBonus = true)
        {
            // The unit is used without a null check. Callers must pass the IID of a unit the
            // player owns.
            UnitEns unit = self.GetUnit(unitIID);
            // Developability is read once, before any equipment is removed, and the same value
            // governs all later branches.
            bool canDevelop = unit.CanDevelop();

            // Returns an error code string on failure and null on success. A rebirth request for a
            // non-developable unit is refused before anything changes.
            if (isRebirth && !canDevelop)
            {
                return "Data_Error";
            }

            // Only rebirth requests cost diamonds, and only above level 100: level 101 pays 50,
            // level 100 pays nothing. The balance is checked before it is spent.
            if (isRebirth && unit.Level > 100)
            {
                if (!self.CheckDiamond(50))
                {
                    return "NotEnough_Diamond";
                }
                self.UseDiamond(50, "单位重生");
            }

            // Gear removal runs before the developability exit, so a non-developable unit called
            // with isRebirth false still loses its gear and returns null.
            if (takeOffEquip)
            {
                foreach (long iid in unit.GetEquipIIDs())
                {
                    // IIDs with no matching hero equipment record are skipped.
                    HeroEquipEns equip = self.GetHeroEquip(iid); if (equip != null)
                    {
                        self.TakeOffEquip(iid, true);
                    }
                }
                self.TakeOffAllEmblems(unitIID, true);

                self.TakeOffThrone(unitIID, true);

            }

            // A non-developable unit stops here with success, after at most the gear removal
            // above.
            if (!canDevelop)
            {
                return null;
            }

            // A level 1 unit has nothing to refund or reset, but it still reaches the resonance
            // check below.
            if (unit.Level > 1)
            {
                if (giveBonus)
                {
                    long addGold = 0;
                    // The refund queries all run while unit.Level still holds the old level, which
                    // is why they come before the reset below. Each one passes 1 and Level - 1 for
                    // this unit type.
                    addGold += SingleComponent<UnitHelper>.Instance.GetUpgradeCostGold(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    if (addGold > 0)
                    {
                        self.AddGold(addGold, "单位重生");
                    }

                    long addExp = 0;
                    addExp += SingleComponent<UnitHelper>.Instance.GetUpgradeCostExp(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    if (addExp > 0)
                    {
                        self.AddUnitExp(addExp, "单位重生");
                    }

                    int dust = 0;
                    dust += SingleComponent<UnitHelper>.Instance.GetUpgradeCostDust(self, (int)unit.Config().UnitType, 1, unit.Level - 1);
                    if (dust > 0)
                    {
                        self.GiveBonus((int)CurrencyType.Dust, dust, "单位重生");
                    }
                }

                // Skill appointments are released while the unit still has its old level, so
                // IsCanAppoint sees the unit as it was before rebirth.
                self.RefreshSkillAppoint(unit);

                // The old level is kept only for the rebirth log entry.
                int oldLevel = unit.Level;
                unit.Level = 1;
                // Attributes are recomputed right after the level change, so stats match level 1
                // before logging and before the client is notified.
                unit.RefreshUnitAttr();
                LogUtil.UnitRebirth(self, unit, oldLevel);

                // Queues an update message that carries the unit IID, so the client refreshes this
                // unit.
                self.AddExtraMessage((int)ExtraType.UpdateRebirthUnit, unit.IID);
            }

            // The resonance level is refreshed whenever the unit takes part in resonance, whether
            // or not its level changed.
            if (self.Role.ResonanceInfo.CheckResonanceUnit(unit.IID))
            {
                self.Role.RefreshResonateLevel(true);
            }

            return null;
        }

        /// <summary>
        /// For every team that holds the unit, the skill that IsCanAppoint reports is dropped from
        /// both IID2Appoint and the SkillAppoint data. The SkillAppoint entry is removed only when
        /// IID2Appoint also contained that skill.
        /// </summary>
        public static void RefreshSkillAppoint(this Player player, UnitEns unit)
        {
            // Teams are gathered first by membership in IID2Slot; the second loop then changes
            // only their appointment data.
            List<TeamEns> teams = new List<TeamEns>();
            foreach (TeamEns team in player.TeamContainer.Values)
            {
                if (team.IID2Slot.ContainsKey(unit.IID))
                {
                    teams.Add(team);
                }
            }

            int skill = 0;
            foreach (TeamEns team in teams)
            {
                // skill is passed by ref, so it is reset for each team to stop a value from the
                // previous team leaking through.
                skill = 0;
                if (SingleComponent<SkillHelper>.Instance.IsCanAppoint(unit, ref skill))
                {
                    if (team.IID2Appoint.ContainsKey(skill))
                    {
                        team.IID2Appoint.Remove(skill);
                    }
                    else
                    {
                        // Zeroing skill marks the case where the team had no appointment for it,
                        // so SkillAppoint is left alone.
                        skill = 0;
                    }
                    if (skill != 0)
                    {
                        DData appointSkills = team.SkillAppoint;
                        // SkillAppoint keys are the skill id as a string. The data is assigned
                        // back only when a key was actually removed.
                        if (appointSkills.Remove(skill.ToString()))
                        {
                            team.SkillAppoint = appointSkills;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 解除自己的强制联动对象
        /// </summary>
        public static bool LinkMutexUnit(this Player self, long unitIID)
        {
            // Returns true if at least one team was changed. The unit is taken down from every
            // team that holds both it and its Link unit.
            bool remove = false;
            foreach (TeamEns team in self.TeamContainer.Values)
            {
                if (team.HasUnit(unitIID))
                {
                    // The unit is looked up only for teams that contain it, and is used without a
                    // null check.
                    UnitEns unit = self.GetUnit(unitIID);
                    if (team.HasUnit(unit.Link))
                    {
                        team.UnitDown(unit);
                        remove = true;
                    }
                }
            }
            return remove;
        }

        /// <summary>
        /// Returns an error code, or null on success. Only developable units at Diamond quality or
        /// above can be rolled back.
        /// </summary>
        public static string RollbackUnitQuality(this Player player, long unitIID, bool needCost = false)
        {
            UnitEns ens = player.GetUnit(unitIID);
            if (ens == null || !ens.CanDevelop())
            {
                return "Data_Error";
            }

            // The quality, unit id, race and rollback record are captured before the unit is
            // removed, because the refunds below depend on them.
            int currQuality = ens.Quality;
            int sourceUnitId = ens.UnitId;
            UnitRace race = ens.Config().UnitRace;
            int recordRace = ens.RollbackRecord;
            if (currQuality.IsQualitySmaller((int)Quality.Diamond))
            {
                return "Data_Error";
            }

            // Self, Race and Any are flat pair arrays laid out as quality, amount, quality,
            // amount. For example, Race {q1, 3, q2, 1} pays 3 race items of q1 and 1 of q2.
            UnitRollbackConfig config = UnitRollbackConfigCategory.Instance.GetConfig(sourceUnitId, ens.Quality);
            // A race or common refund item missing from the item config refuses the rollback
            // before the cost is taken and the unit removed.
            if (config.Race.Where((q, i) => i % 2 == 0).Any(q => ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, (Quality)q) == 0)
                || config.Any.Where((q, i) => i % 2 == 0).Any(q => ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Common, (Quality)q) == 0))
            {
                return "Data_Error";
            }
            // The cost is taken only when requested, and it is taken before the unit is removed.
            if (needCost)
            {
                if (!player.Role.CheckCost(config.CostItem, config.RollbackCost))
                {
                    return "NotEnough_Item";
                }
                player.CostItem(config.CostItem, config.RollbackCost, "单位回退");
            }

            // The unit is removed before any refund is paid. ens is still read afterwards for its
            // config.
            player.RemoveUnit(unitIID, "单位回退");
            // Arrears are recorded against the quality the unit had before rollback.
            player.Profile.AddWorldTreeUnitArrears(ens.Config(), currQuality);
            player.GiveBonus((int)CurrencyType.Dust, config.Dust, "单位回退");
            if (config.Self.Length != 0)
            {
                for (int i = 0; i < config.Self.Length; i += 2)
                {
                    int selfQuality = config.Self[i];
                    // The stored rollback record travels only with the RedPlus copies of the unit;
                    // copies at other qualities get 0.
                    int record = selfQuality == (int)Quality.RedPlus ? recordRace : 0;
                    player.Role.AddUnit(sourceUnitId, config.Self[i + 1], "单位回退", quality: selfQuality, recordRace: record);
                }
            }
            if (config.Race.Length != 0)
            {
                for (int i = 0; i < config.Race.Length; i += 2)
                {
                    int itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, (Quality)config.Race[i]);
                    // Race refund items use the unit's own race; the Any list below uses
                    // UnitRace.Common.
                    if (itemId == 0)
                    {
                        return "Data_Error";
                    }
                    player.GiveBonus(itemId, config.Race[i + 1], "单位回退");
                }


            }
            if (config.Any.Length != 0)
            {
                for (int i = 0; i < config.Any.Length; i += 2)
                {
                    int itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Common, (Quality)config.Any[i]);
                    if (itemId == 0)
                    {
                        return "Data_Error";
                    }
                    player.GiveBonus(itemId, config.Any[i + 1], "单位回退");
                }
            }

            // Grants one RedPlus quality item. It uses the race held in the rollback record, or
            // Common when that record is 0.
            if (config.RecordAny)
            {
                UnitRace recordRaceItem = recordRace == 0 ? UnitRace.Common : (UnitRace)recordRace;
                int itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(recordRaceItem, Quality.RedPlus);
                player.GiveBonus(itemId, 1, "单位回退");
            }
            return null;
        }

        /// <summary>
        /// Refunds the materials of every awaken level from 1 up to the current Awaken, then resets
        /// Awaken to 0. Amounts are merged by item id, so GiveBonus runs once per id.
        /// </summary>
        public static void RollbackAwaken(this Player player, long unitIID)
        {
            UnitEns ens = player.GetUnit(unitIID);
            Dictionary<int, BonusInfo> results = new Dictionary<int, BonusInfo>();
            Dictionary<int, int> tempResult = new Dictionary<int, int>();
            // A unit with Awaken 0 skips the loop and still goes through the reset and refresh
            // below.
            for (int i = 1; i <= ens.Awaken; i++)
            {
                UnitAwakenConfig config = UnitAwakenConfigCategory.Instance.Get(i);
                // tempResult holds one level's items. Dictionary.Add throws if two item slots of a
                // level, or an item and the unit id, share the same id.
                tempResult.Clear();
                if (config != null)
                {
                    if (config.Item1 != 0)
                    {
                        tempResult.Add(config.Item1, config.ItemValue1);
                    }
                    if (config.Item2 != 0)
                    {
                        tempResult.Add(config.Item2, config.ItemValue2);
                    }
                    if (config.Item3 != 0)
                    {
                        tempResult.Add(config.Item3, config.ItemValue3);
                    }
                    if (config.Item4 != 0)
                    {
                        tempResult.Add(config.Item4, config.ItemValue4);
                    }
                    // When the unit config's quality equals HeroQuality, the hero cost is refunded
                    // as NeedHero of the unit's own id through the bonus totals. Otherwise one
                    // unit of HeroQuality is added right away, for this level only.
                    if (config.NeedHero != 0)
                    {
                        UnitConfig unitConfig = UnitConfigCategory.Instance.Get(ens.UnitId);
                        if (unitConfig != null)
                        {
                            if (unitConfig.Quality == config.HeroQuality)
                            {
                                tempResult.Add(ens.UnitId, config.NeedHero);
                            }
                            else
                            {
                                player.AddUnit(ens.UnitId, "英雄觉醒", quality: config.HeroQuality);
                            }
                        }
                    }

                    // Merges this level's amounts into the running totals. For example, 5 of item
                    // A at level 1 and 3 at level 2 pay out as one grant of 8.
                    foreach (KeyValuePair<int, int> item in tempResult)
                    {
                        BonusInfo info;
                        if (results.ContainsKey(item.Key))
                        {
                            info = results[item.Key];
                        }
                        else
                        {
                            info = BonusInfo.Build(item.Key);
                        }

                        info.Amount += item.Value;
                        if (!results.ContainsKey(item.Key))
                        {
                            results.Add(item.Key, info);
                        }
                    }
                }
            }


            foreach (BonusInfo info in results.Values)
            {
                player.GiveBonus(info.ClassId, info.Amount, "英雄觉醒");
            }

            // The previous awaken value is kept for the reset log.
            int lastAwaken = ens.Awaken;
            ens.Awaken = 0;

            TA.LogUnitAwakenReset(player, ens, lastAwaken);

            // The unit's own awaken state is refreshed first. A linked partner is refreshed too,
            // and if it is missing the method returns quietly.
            ens.RefreshAwaken();
            if (ens.Linked > 0)
            {
                UnitEns pair = ens.Domain.GetUnit(ens.Linked);
                if (pair == null)
                {
                    return;
                }
                pair.RefreshAwaken();
            }
        }

        /// <summary>
        /// Returns an error DData, or null on success. The full amount is charged before any
        /// first-open rewards reduce the count that goes on to UseBox.
        /// </summary>
        public static DData UseSpecialRandomBox(this Player self, BoxGroupConfig config, int amount, string logFrom)
        {
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            if (!self.Role.CheckCost(config.Id, amount))
            {
                return ResponseUtil.CommonError("NotEnough_Item");
            }

            self.CostItem(config.Id, amount, logFrom);
            GlobalAttrRequire kind = GlobalAttrRequire.None;
            // The box ids listed here map to a global requirement kind. Any other id keeps None
            // and skips the global first-open check.
            switch (config.Id)
            {
                case 6632:
                    kind = GlobalAttrRequire.OpenExploreBox;
                    break;
                case 6633:
                    kind = GlobalAttrRequire.OpenLowBox;
                    break;
                case 6634:
                    kind = GlobalAttrRequire.OpenHighBox;
                    break;
                case 1929:
                    kind = GlobalAttrRequire.OpneDiamondBox;
                    break;
                case 1930:
                    kind = GlobalAttrRequire.OpenHeroUpgradeBox;
                    break;
            }

            if (kind != GlobalAttrRequire.None)
            {
                amount = self.CheckFirstBox(kind, config, amount, logFrom);
            }

            // Box 8031 tracks its opens in record 1537 instead. Opening 10 for the first time: the
            // first-open step leaves 9 and sets the record to 1, and the guarantee step sees 1 + 9
            // >= 10, leaves 8 and raises the record to 2.
            if (config.Id == 8031)
            {
                amount = self.CheckFirstBox(config.Id, config, amount, logFrom);
                amount = self.CheckFirstBoxEx(config.Id, config, amount, logFrom, 10);
            }

            if (amount > 0)
            {
                self.UseBox(config.Id, amount, logFrom);
                // Continuing the example, 8 is added to make 10. Once the record reaches 10,
                // neither the count nor the guarantee applies again.
                if (config.Id == 8031 && self.GetRecord(1537, config.Id) < 10)
                {
                    self.AddRecord(1537, config.Id, amount);
                }
            }
            // The log receives the amount after first-open and guarantee reductions, not the
            // amount that was charged.
            TA.LogTreasureOpen(self, config.Id, amount);
            return null;
        }

        /// <summary>
        /// The first-open flag is read before the record grows by the full amount, including the
        /// box that is swapped out. For example, a first open of 3 records 3 and leaves 2 for
        /// UseBox.
        /// </summary>
        private static int CheckFirstBox(this Player self, GlobalAttrRequire kind, BoxGroupConfig config, int amount, string logFrom)
        {
            bool firstOpenFlag = self.GetRecord((int)TimelessType.GlobalAttr, (int)kind) == 0;
            self.AddGlobalAttrRecord(kind, amount);

            if (firstOpenFlag && config.FirstItems.Count > 0)
            {
                amount -= 1;
                // The reward is one BoxConfig chosen uniformly at random from FirstItems, paid
                // with that config's class id, amount and seed.
                int boxId = config.FirstItems[RandomX.I.Next(config.FirstItems.Count)];
                BoxConfig bConfig = BoxConfigCategory.Instance.Get(boxId);
                self.GiveBonus(bConfig.ClassId, bConfig.Amount, logFrom, 0, bConfig.Seed);
            }
            return amount;
        }

        private static int CheckFirstBox(this Player self, int itemId, BoxGroupConfig config, int amount, string logFrom)
        {
            // The first-open state lives in record 1537 under the item id and is set to 1 once the
            // reward has been paid. A box with no FirstItems skips this step and leaves the record
            // untouched.
            if (self.GetRecord(1537, itemId) == 0 && config.FirstItems.Count > 0)
            {
                amount -= 1;
                int boxId = config.FirstItems[RandomX.I.Next(config.FirstItems.Count)];
                BoxConfig bConfig = BoxConfigCategory.Instance.Get(boxId);
                self.GiveBonus(bConfig.ClassId, bConfig.Amount, logFrom, 0, bConfig.Seed);
                self.SetRecord(1537, itemId, 1);
            }
            return amount;
        }

        private static int CheckFirstBoxEx(this Player self, int itemId, BoxGroupConfig config, int amount, string logFrom, int tempNum)
        {
            // tempNum is the guarantee threshold. Once the record has reached it, the amount
            // passes through unchanged.
            int record = self.GetRecord(1537, itemId);
            if (record >= tempNum)
            {
                return amount;
            }
            else if ((record + amount) >= tempNum && itemId == 8031)
            {
                amount -= 1;
                self.AddRecord(1537, itemId, 1);
                self.GiveBonus(CommonConfig.GodRegionBoxGuarantees[0], CommonConfig.GodRegionBoxGuarantees[1], logFrom);
            }
            return amount;
        }

        public static int TryUpgradeStarByStar(this Player self, int starId)
        {
            // Looks up the star's job and upgrades every skill star of that job, returning the
            // number of levels gained.
            ZodiacConfig config = ZodiacConfigCategory.Instance.Get(starId);
            return self.TryUpgradeStarByPicture(config.Job);
        }

        /// <summary>
        /// Returns the total number of single-level steps taken across all SkillStar entries of the
        /// job.
        /// </summary>
        public static int TryUpgradeStarByPicture(this Player self, UnitJob job)
        {
            int count = 0;
            foreach (ZodiacConfig config in ZodiacConfigCategory.Instance.GetJobAttrs(job))
            {
                if (config.Type != ZodiacType.SkillStar)
                {
                    continue;
                }
                int level = self.Zodiac.GetLevel(config.Id);
                if (level < config.MaxLv)
                {
                    // Levels rise one at a time until the next level's attribute task fails. For
                    // example, level 2 with MaxLv 5, where the tasks for 3 and 4 pass and 5 fails,
                    // ends at 4 and adds 2 to count.
                    for (int i = level; i < config.MaxLv; i++)
                    {
                        ZodiacAttrConfig attrConfig = ZodiacAttrConfigCategory.Instance.GetConfig(config.Group, i + 1);
                        if (!attrConfig.CheckAttrTask(self, config.Job))
                        {
                            break;
                        }
                        count++;
                        // The level is set from the attribute config's Level, and each step queues
                        // its own update message.
                        self.Zodiac.SetLevel(config.Id, attrConfig.Level);
                        self.AddExtraMessage((int)ExtraType.UpdateZodiacStar, config.Id);
                    }
                }
            }
            return count;
        }

        public static void AddNewUnitIId(this Player self, long iid, bool isFirst)
        {
            // The list is stored under "NewUnitList" in Other. It is created when missing, and
            // isFirst empties it before the new IID is appended.
            var newUnitList = self.GetNewUnitList();
            if (newUnitList == null)
            {
                newUnitList = new List<long>();
            }
            if (isFirst)
            {
                newUnitList.Clear();
            }
            // Duplicates are not filtered. The list is written back after every add, so a newly
            // created list is stored too.
            newUnitList.Add(iid);
            self.Other.Set("NewUnitList", newUnitList);
        }

        public static List<long> GetNewUnitList(this Player self)
        {
            return self.Other.QueryLongList("NewUnitList");
        }

        /// <summary>
        /// Stores the seed, the team and optionally the tactics list in Other, each under a key
        /// looked up for the battle type. When no team data is given, it falls back to the team of
        /// teamType.
        /// </summary>
        public static void AddBattle(this Player self, BattleType battleType, long seed, TeamType teamType = TeamType.MainPVE, bool tactics = true, DData teamDb = null)
        {
            int type = (int)battleType;
            if (teamDb == null)
            {
                teamDb = self.GetTeamDb(teamType);
            }

            self.Other.SetLong(s_BattleSeed.Get(type), seed);
            self.Other.SetData(s_BattleTeam.Get(type), teamDb);
            if (tactics)
            {
                self.Other.Set(s_BattleTactics.Get(type), BattleHelper.GetTacticsList(self.Profile));
            }
        }

        /// <summary>
        /// Logs an error and stores nothing when the team is missing. Otherwise it wraps the team
        /// in a new DData built with "team" and passes it to the DData overload.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, BattleCamp battleCamp, TeamType teamType, bool isWave = true)
        {
            DData teamDb = self.GetTeamDb(teamType);
            if (teamDb == null)
            {
                Log.Error($"尝试添加空的队伍: {battleType}  {battleCamp}");
                return;
            }
            AddBattleTeam(self, battleType, battleCamp, new DData("team", teamDb), isWave);
        }

        /// <summary>
        /// Appends a team to the numbered team set for this battle type. Every camp and wave
        /// combination has its own counter key and its own name prefix.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, BattleCamp battleCamp, DData teamDb, bool isWave = true)
        {
            int type = (int)battleType;
            if (teamDb == null)
            {
                Log.Error($"尝试添加空的队伍: {battleType}  {battleCamp}");
                return;
            }
            // When no team set exists yet, an empty one is created and stored under the type's key
            // before the team is written into it.
            DData battleTeams = self.GetBattleTeams(battleType);
            if (battleTeams == null)
            {
                battleTeams = new DData();
                self.Other.SetData(s_BattleTeams.Get(type), battleTeams);
            }

            int index = 0;
            string indexKey;
            string prefix;
            if (battleCamp == BattleCamp.Player)
            {
                indexKey = isWave ? "maxwave" : "maxteam";
                prefix = "team";
            }
            else
            {
                indexKey = isWave ? "maxewave" : "maxeteam";
                prefix = "eteam";
            }

            // Wave entries get a "w" prefix, giving "wteam" and "weteam" alongside "team" and
            // "eteam".
            if (isWave)
            {
                prefix = "w" + prefix;
            }

            // The first team of a kind gets index 2, and each later one adds 1. Player waves are
            // therefore stored as "wteam2", "wteam3" and so on.
            if (!battleTeams.ContainsKey(indexKey))
            {
                battleTeams.SetInt(indexKey, 2);
            }
            else
            {
                battleTeams.AddInt(indexKey, 1);
            }

            index = battleTeams.QueryInt(indexKey);
            battleTeams.SetData($"{prefix}{index}", teamDb);
        }

        /// <summary>
        /// This overload stores only the seed and the enemy data, with no team or tactics.
        /// </summary>
        public static void AddBattle(this Player self, BattleType battleType, long seed, DData enemy)
        {
            int type = (int)battleType;
            self.Other.SetLong(s_BattleSeed.Get(type), seed);
            self.Other.SetData(s_BattleEnemy.Get(type), enemy);
        }

        public static void AddBattleFills(this Player self, BattleType battleType, DData data)
        {
            int type = (int)battleType;
            // Null or empty fill data removes the key instead of storing an empty entry.
            if (data == null || data.Count <= 0)
            {
                self.Other.Remove(s_BattleFills.Get(type));
                return;
            }
            self.Other.SetData(s_BattleFills.Get(type), data);
        }

        public static void AddBattleInherit(this Player self, BattleType battleType, DData data)
        {
            int type = (int)battleType;
            self.Other.SetData(s_BattleInherit.Get(type), data);
        }

        public static DData GetBattleInherit(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleInherit.Get((int)battleType));
        }

        public static void AddBattleLog(this Player self, BattleType battleType, DData logDb)
        {
            int type = (int)battleType;
            // The log is stored with Set, unlike the SetData calls used for the other battle
            // entries.
            self.Other.Set(s_BattleDb.Get(type), logDb);
        }

        /// <summary>
        /// Stores only the team for the battle type, with no seed. Tactics are added only when
        /// asked for, and are off by default here.
        /// </summary>
        public static void AddBattleTeam(this Player self, BattleType battleType, TeamType teamType, bool tactics = false)
        {
            int type = (int)battleType;
            self.Other.SetData(s_BattleTeam.Get(type), self.GetTeamDb(teamType));
            if (tactics)
            {
                self.Other.Set(s_BattleTactics.Get(type), BattleHelper.GetTacticsList(self.Profile));
            }
        }

        public static void AddBattleHook(this Player self, BattleType battleType)
        {
            int type = (int)battleType;
            // The hook is a flag stored as 1. CheckBattleHook treats any positive value as set.
            self.Other.SetInt(s_BattleHook.Get(type), 1);
        }

        public static void AddBattleHookResult(this Player self, BattleType battleType, DData data)
        {
            int type = (int)battleType;
            self.Other.SetData(s_BattleHookResult.Get(type), data);
        }

        public static long GetBattleSeed(this Player self, BattleType battleType)
        {
            return self.Other.QueryLong(s_BattleSeed.Get((int)battleType));
        }

        public static DData GetBattleTeam(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleTeam.Get((int)battleType));
        }

        public static DData GetBattleDb(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleDb.Get((int)battleType));
        }

        public static DData GetBattleEnemy(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleEnemy.Get((int)battleType));
        }

        public static DData GetBattleTeams(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleTeams.Get((int)battleType));
        }

        public static DData GetBattleFills(this Player self, BattleType battleType)
        {
            return self.Other.QueryData(s_BattleFills.Get((int)battleType));
        }

        public static List<bool> GetBattleTactics(this Player self, BattleType battleType)
        {
            return self.Other.QueryBooleanList(s_BattleTactics.Get((int)battleType));
        }

        public static bool CheckBattleHook(this Player self, BattleType battleType)
        {
            int type = (int)battleType;
            return self.Other.QueryInt(s_BattleHook.Get(type)) > 0;
        }

        public static DData GetBattleHookResult(this Player self, BattleType battleType)
        {
            int type = (int)battleType;
            return self.Other.QueryData(s_BattleHookResult.Get(type));
        }

        public static void RemoveBattleTeams(this Player self, BattleType battleType)
        {
            self.Other.Remove(s_BattleTeams.Get((int)battleType));
        }

        /// <summary>
        /// Removes every per-type battle key written by the methods above. Any new per-battle key
        /// also needs removing here, or it would carry over into the next battle of that type.
        /// </summary>
        public static void RemoveBattle(this Player self, BattleType battleType)
        {
            int type = (int)battleType;
            self.Other.Remove(s_BattleSeed.Get(type));
            self.Other.Remove(s_BattleTeam.Get(type));
            self.Other.Remove(s_BattleEnemy.Get(type));
            self.Other.Remove(s_BattleTactics.Get(type));
            self.Other.Remove(s_BattleHook.Get(type));
            self.Other.Remove(s_BattleHookResult.Get(type));
            self.Other.Remove(s_BattleDb.Get(type));
            self.Other.Remove(s_BattleInherit.Get(type));
            self.Other.Remove(s_BattleTeams.Get(type));
            self.Other.Remove(s_BattleFills.Get(type));

            // Secret-map battles also keep a trigger position and a layer under fixed keys, which
            // are cleared with the rest.
            if (battleType == BattleType.SecretMap)
            {
                self.Other.Remove("SecretMapBattleTriggerPos");
                self.Other.Remove("SecretMapBattleLayer");
            }
        }

        public static DData CommonError(this Player self, BattleType battleType, string msg)
        {
            // Battle state is cleared before the error is returned, so a failed request leaves no
            // partial battle data behind.
            self.RemoveBattle(battleType);
            return ResponseUtil.CommonError(msg);
        }

        public static DData CommonError(this Player self, BattleType battleType, DData data)
        {
            // Same cleanup, but it returns the given response data unchanged.
            self.RemoveBattle(battleType);
            return data;
        }

        public static void SetNotification(this Player self, int type, int time)
        {
            // Writes only when the player's saved push setting for this type allows it.
            if (!self.CheckPushNotificationSave(type))
            {
                return;
            }

            // Stores the time as a string in the hash for this notification type, with the player
            // Guid as the field. The call is started with Coroutine and not awaited.
            Redis.USER.SafeSetHashAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid, time.ToString()).Coroutine();
        }

        public static void SetNotificationIfNotExists(this Player self, int type, int time)
        {
            if (!self.CheckPushNotificationSave(type))
            {
                return;
            }
            // Unlike SetNotification, this keeps any time already stored for the player.
            Redis.USER.SetHashIfNotExistsAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid, time.ToString()).Coroutine();
        }

        public static void RemoveNotification(this Player self, int type)
        {
            // Removal does not check the push setting, so it clears the entry either way.
            Redis.USER.RemoveHashAsync(RedisConst.PUSH_KEY(PushNotificationKey, type), self.Guid).Coroutine();
        }

        // 更新推送
        public static void UpdatePushNotification(this Player self)
        {
            // UpdateLegionPush is async void, so its Redis work can finish after this method has
            // returned.
            self.UpdateExploreBonusPush();
            self.UpdateDiceMapPush();
            self.UpdateDiamondPush();
            self.UpdateFishingPush();
            self.UpdateLegionPush();
            self.UpdateLegionCupPush();
            self.UpdateZoneDanPush();
            self.UpdateRelic();
        }

        public static void UpdateExploreBonusPush(this Player self)
        {
            // While the feature is locked, the method returns without touching any existing
            // notification.
            if (!self.IsUnlock(5))
            {
                return;
            }

            if (self.CheckPushNotificationSave(9))
            {
                int maxTime = self.GetExploreMaxTime();
                int surplusTime = self.ExploreInfo.BalanceValue;
                // The push fires when the balance reaches the maximum. For example, now 1000, max
                // 28800 and balance 3600 give 26200.
                int value = DateMgr.Game.Now + maxTime - surplusTime;
                self.SetNotification(9, value);
                return;
            }
            self.RemoveNotification(9);
        }

        public static void UpdateDiceMapPush(this Player self)
        {
            if (!self.IsUnlock(119))
            {
                return;
            }

            if (self.CheckPushNotificationSave(8))
            {
                int hour = DateMgr.Game.GetHourOfDay();
                int value = 0;
                // After hour 12 the push goes to the next day's start; otherwise it goes to
                // midday. Hour 13 gives day start + 86400, and hour 12 gives day start + 43200.
                if (hour > 12)
                {
                    value = DateMgr.Game.GetDayStartTime() + 1 * 60 * 60 * 24;
                }
                else
                {
                    value = DateMgr.Game.GetDayStartTime() + 1 * 60 * 60 * 12;
                }
                self.SetNotification(8, value);
                return;
            }
            self.RemoveNotification(8);
        }

        public static void UpdateDiamondPush(this Player self)
        {
            if (!self.IsUnlock(97))
            {
                return;
            }
            if (self.CheckPushNotificationSave(7))
            {
                // A time of 0 is written only when no entry exists, so an existing time is kept.
                self.SetNotificationIfNotExists(7, 0);
                return;
            }
            self.RemoveNotification(7);
        }

        public static void UpdateFishingPush(this Player self)
        {
            if (!self.IsUnlock(146))
            {
                return;
            }
            if (self.CheckPushNotificationSave(6))
            {
                // The notification is removed when the level config is missing, the setting is
                // off, or the refill time has already passed.
                FishLevelConfig fishLevelConfig = FishLevelConfigCategory.Instance.Get(self.FishingInfo.FishingLevel);
                if (fishLevelConfig != null)
                {
                    int maxValue = fishLevelConfig.BaitCount;
                    long current = self.GetItemNum(1282);
                    // Each missing bait adds 2 hours from the balance time. For example, BaitCount
                    // 10 with 7 held gives BalanceTime + 21600.
                    long baitAddTime = self.FishingInfo.BalanceTime + (maxValue - current) * 60 * 60 * 2;
                    if (baitAddTime > DateMgr.Game.Now)
                    {
                        // Convert.ToInt32 throws OverflowException if the time exceeds the int
                        // range.
                        self.SetNotification(6, System.Convert.ToInt32(baitAddTime));
                        return;
                    }
                }
            }
            self.RemoveNotification(6);
        }

        public static async void UpdateLegionPush(this Player self)
        {
            // Applies only while unlock 64 is open and unlock 89 is not. Outside that window the
            // method returns without removing anything.
            if (!self.IsUnlock(64) || self.IsUnlock(89))
            {
                return;
            }

            if (self.CheckPushNotificationSave(5) && self.Legion.IsJoin && LegionWarComponentSystem.IsValid(SingleComponent<LegionWarComponent>.Instance, 0))
            {
                // The notification is set only if the zone legion lookup returns data. Until this
                // await completes, the notification entry has not changed.
                DData zoneLegion = await LegionSystem.GetZoneLegionAsync(SingleComponent<LegionComponent>.Instance, self.Legion.Guid);
                if (zoneLegion != null)
                {
                    self.SetNotificationIfNotExists(5, 0);
                    return;
                }
            }
            self.RemoveNotification(5);
        }

        public static void UpdateLegionCupPush(this Player self)
        {
            if (!self.IsUnlock(142))
            {
                return;
            }
            // Requires legion membership and at least 9 days, 777600 seconds, since
            // App.OpenDayTime.
            if (self.CheckPushNotificationSave(4) && self.Legion.IsJoin && DateMgr.Game.Now >= App.OpenDayTime + 9 * 60 * 60 * 24)
            {
                self.SetNotificationIfNotExists(4, 0);
                return;
            }
            self.RemoveNotification(4);
        }

        public static void UpdateZoneDanPush(this Player self)
        {
            if (!self.IsUnlock(103))
            {
                return;
            }
            if (self.CheckPushNotificationSave(3))
            {
                // The notification exists only while the zone cup can be joined; otherwise it is
                // removed.
                if (self.Role.ZoneCup.CanJoin)
                {
                    self.SetNotificationIfNotExists(3, 0);
                    return;
                }
            }
            self.RemoveNotification(3);
        }

        /// <summary>
        /// Schedules one notification at the earliest time any relic's energy reaches the first
        /// consume threshold. A player with no relics returns without removing an existing entry.
        /// </summary>
        public static void UpdateRelic(this Player self)
        {
            if (self.Relics.Count <= 0)
            {
                return;
            }
            long time = long.MaxValue;
            int current = DateMgr.Game.Now;
            foreach (RelicEns ens in self.Relics.Values)
            {
                RelicLevelConfig config = ens.GetLevelConfig();
                if (ens.Energy < config.GetConsume(0))
                {
                    // Counts from BalanceTime, or from now when that is 0. For example, energy 3,
                    // consume 5, period 600 and balance time 1000 give 2200.
                    long min = (ens.BalanceTime > 0 ? ens.BalanceTime : current) + (config.GetConsume(0) - ens.Energy) * config.Period;
                    if (min < time)
                    {
                        time = min;
                    }
                }
            }

            // time stays long.MaxValue when every relic already has enough energy, and then the
            // notification is removed.
            if (time > 0 && time < long.MaxValue)
            {
                self.SetNotification(2, System.Convert.ToInt32(time));
            }
            else
            {
                self.RemoveNotification(2);
            }
        }
    }
}
