/*
 * Builds the DData snapshots a player's team is shown or fought with, and manages the shape-skill
 * and collection-skill slot lists kept on the profile. BuildCommonData writes player-wide fields.
 * It reads a "team" or "teams" entry already in the data to collect dress info, so team data has
 * to be added first, for example by BuildSimpleTeamData. The BossRise, GodFall, Maze and
 * HeroPoetry helpers rewrite or extend an exported team DData for their own modes. Slot lists are
 * stored per team type, but every type that is not multi-skill mutex shares the list under key
 * "0". The Check methods return a text key naming the first failed rule, or null when the action
 * is allowed.
 */
using System;
using System.Collections.Generic;
using ETModel;
using FixMath.NET;
using Server_Common;

namespace ETHotfix
{
	/// <summary>
    /// 玩家扩展方法
    /// </summary>
    public static partial class PlayerExtension
	{

		/// <summary>
		/// Writes profile-wide fields into data for one team type. The "Skills" map combines
		/// shape-skill and collection-skill levels and is keyed by each skill id's UID(). Only
		/// skills with a level above zero are included. "DressData" is filled only if data already
		/// holds "team" or "teams"; otherwise it is written as an empty DData.
		/// </summary>
		private static void BuildCommonData(this Player self, DData data, TeamType teamType)
		{
			data.Set("Name", self.Name);
			data.Set("Icon", self.Icon);
			data.Set("Frame", self.Frame);
			data.Set("Title", self.Title);
			data.Set("Dist", self.Figure.DistId);
			data.Set("Records", self.Role.DumpRecord((int)TimelessType.GlobalAttr, 73, 1));
			data.Set("Thrones", self.Thrones.GetReadOnlyData().CopyData());
			data.Set("Shapes", self.ShapeContainer.GetReadOnlyData().CopyData());
			data.Set("ShapeLv", self.IsUnlock(CommonUnlockType.ArtisanUpgrade) ? self.Profile.ArtisanLevel : 0);
			DData skillLevels = new DData();
			// For team types that are not multi-skill mutex, GetSkillSlots returns the shared list
			// stored under key "0", so those team types all report the same slots here.
			List<int> skillSlots = self.GetSkillSlots((int)teamType);
			if (skillSlots != null)
			{
				for (int i = 0; i < skillSlots.Count; i++)
				{
					int skillId = skillSlots[i];
					int shapeSkillLevel = self.GetShapeSkillLevel(skillId);
					// The level is the owned shape's Star + 1, so star 0 gives level 1 and star 2
					// gives level 3. A skill whose shape is not owned gets level 0 and is left out
					// of the map.
					if (shapeSkillLevel > 0)
					{
						skillLevels.Add(skillId.UID(), shapeSkillLevel);
					}
				}
			}
			data.Set("SkillSlots", self.GetSkillSlots((int)teamType));
			List<int> collectionSkills = self.GetCollectionSkills((int)teamType);
			if (collectionSkills != null)
			{
				for (int j = 0; j < collectionSkills.Count; j++)
				{
					int collectionSkill = collectionSkills[j];
					// Zero marks an empty collection slot, because SetCollectionSkill pads the
					// list with zeros, so it is skipped before any level lookup.
					if (collectionSkill != 0)
					{
						int collectionSkillLevel = self.GetCollectionSkillLevel(collectionSkill);
						if (collectionSkillLevel > 0)
						{
							skillLevels.Add(collectionSkill.UID(), collectionSkillLevel);
						}
					}
				}
			}
			data.Set("CollectionSkills", collectionSkills);
			// Reports 0 until CollectionUpgrade is unlocked, in the same way ShapeLv is 0 until
			// ArtisanUpgrade is unlocked.
			data.Set("CollectionValue", self.IsUnlock(CommonUnlockType.CollectionUpgrade) ? self.Profile.CollectValue : 0);
			data.Set("Skills", skillLevels);
			data.Set("ShapeFetter", PlayerProfile.ShapeFetters.Dump(self.Profile, ShapeFetterConfigCategory.Instance.MaxId));
			data.Set("ThroneFetter", PlayerProfile.ThroneFetters.Dump(self.Profile, ThroneFetterConfigCategory.Instance.MaxId));
			data.Set("EngineTalent", EngineTalentInfo.StarValue.Dump(self.EngineTalentInfo, EngineTalentConfigCategory.Instance.MaxId));
			data.Set("Collections", self.Collections.GetReadOnlyData().CopyData());
			data.Set("CollectionSt", self.CollectionStele.GetReadOnlyData().CopyData());
			data.Set("CollectionGroups", PlayerProfile.CollectionGroups.Dump(self.Profile, CollectionGroupConfigCategory.Instance.MaxId));
			data.Set("CollectionAttrs", PlayerProfile.CollectAttrFlagValue.Dump(self.Profile, CollectValueAttrConfigCategory.Instance.MaxId));
			data.Set("HolyItems", self.HolyItems.GetReadOnlyData().CopyData());
			data.Set("Zodiac", self.Zodiac.GetReadOnlyData().CopyData());
			data.SetInt("Vip", self.Charge.Level);
			data.SetInt("Bless", self.Profile.BlessLevel);
			(Fix64, Fix64) chargeBuff = self.Role.GetChargeBuff(teamType);
			// Both buff values are written only when the first component is positive. When it is
			// not, neither key is present.
			if (chargeBuff.Item1 > 0)
			{
				data.SetFix64("ChargeBuff", chargeBuff.Item1);
				data.SetFix64("ChargeDecBuff", chargeBuff.Item2);
			}
			DData partData = new DData();
			// PartData maps each optimal Flag part's UnitId, as a string, to that part's Quality.
			List<UnitEns> optimalParts = self.UnitContainer.GetOptimalParts(UnitType.Flag);
			for (int k = 0; k < optimalParts.Count; k++)
			{
				partData.Add(optimalParts[k].UnitId.ToString(), optimalParts[k].Quality);
			}
			data.Set("PartData", partData);
			data.SetInt("EngineLevel", self.Profile.EngineLevel);
			DData dressData = new DData();
			// Dress lookup for units in the team. A single "team" entry, as written by
			// BuildSimpleTeamData, is checked first. Otherwise each value under "teams" is
			// expected to hold its own "team" entry. Units whose dress is 0 are left out.
			if (data.ContainsKey("team"))
			{
				List<DData> slotInfos = data.Query<DData>("team")?.QueryDataList("SlotInfos", false);
				if (slotInfos != null)
				{
					foreach (DData slotInfo in slotInfos)
					{
						int unitId = slotInfo.QueryInt(nameof(UnitEns.UnitId), 0);
						int dress = self.Profile.GetDress(unitId);
						if (dress != 0)
						{
							dressData.Add(unitId.ToString(), dress);
						}
					}
				}
			}
			else if (data.ContainsKey("teams"))
			{
				// A value under "teams" that is not a DData, or that has no "team" or "SlotInfos",
				// yields null through the ?. chain and is skipped.
				foreach (object value in data.QueryData("teams").Values)
				{
					List<DData> slotInfos = (value as DData)?.QueryData("team")?.QueryDataList("SlotInfos", false);
					if (slotInfos != null)
					{
						foreach (DData slotInfo in slotInfos)
						{
							int unitId = slotInfo.QueryInt(nameof(UnitEns.UnitId), 0);
							int dress = self.Profile.GetDress(unitId);
							if (dress != 0)
							{
								dressData.Add(unitId.ToString(), dress);
							}
						}
					}
				}
			}
			data.Set("DressInfos", PlayerProfile.HaveDress.Dump(self.Profile, UnitDressConfigCategory.Instance.GetMaxSaveKey()));
			data.Set("DressData", dressData);
			data.Set("HaveDressList", self.Profile.GetAllUnitDress());
			data.Set("AppellationList", self.Appellation.GetAllAdditive());
			data.Set("PlayerImageList", FigureItemConfigCategory.Instance.GetPlayerImage(self));
			data.Set("CastlePeakGod", self.CastlePeakInfo.God);
			data.Set("WorldTree", self.Profile.WorldTreeLevel);
			if (IsUnlock(self, CommonUnlockType.Fishing))
			{
				data.Set("FishRodStar", self.FishingInfo.FishingRodStar);
				data.Set("FishRodLv", self.FishingInfo.FishingRodLevel);
				data.Set("FishLv", self.FishingInfo.FishingLevel);
				data.Set("Fishs", self.Fishs.GetReadOnlyData().CopyData());
			}
			if (IsUnlock(self, CommonUnlockType.AddTitle))
			{
				data.Set("TitleLv", self.Figure.TitleLevel);
			}
			// Adds the HeroSpirit keys only when HeroSpiritTeam is unlocked; otherwise data is
			// left unchanged.
			self.RefreshTeamHeroSpirit(data);
			if (IsUnlockResonance(self))
			{
				data.Set("resonance", self.ResonanceInfo.GetReadOnlyData().CopyData());
			}
			if (IsUnlock(self, CommonUnlockType.DroneUp))
			{
				data.Set("Drones", self.Role.DroneContainer.GetReadOnlyData().CopyData());
			}
		}

		/// <summary>
		/// Writes "HeroSpirit", holding the player's current plan's total attributes, and
		/// "HeroSpiritSkill", a list of encoded skill ids. Each key is written only if it would not
		/// be empty. Skills are gathered by walking every chapter from 1 to MaxChapter, with two
		/// skills per chapter. Null or disabled configs and skills at star 0 are skipped.
		/// </summary>
		private static void RefreshTeamHeroSpirit(this Player self, DData data)
		{
			if (!self.IsUnlock(CommonUnlockType.HeroSpiritTeam))
			{
				return;
			}
			string ekey = "HeroSpirit";
			int plan = self.HeroSpiritInfo.Plan;
			DData attrs = new DData();
			DData totalAttr = self.HeroSpiritContainer.GetTotalAttr(plan);
			List<string> keys = new List<string>(totalAttr.Keys);
			if (keys.Count > 0)
			{
				foreach (string key in keys)
				{
					Fix64 attrValue = totalAttr.QueryFix64(key);
					// Negative totals are dropped and zero values are kept.
					if (attrValue >= Fix64.zero)
					{
						attrs.SetFix64(key, attrValue);
					}
				}
				if (attrs.Count > 0)
				{
					data.Set(ekey, attrs);
				}
			}
			List<int> skillIds = null;
			for (int i = 1; i <= HeroSpiritConfigCategory.Instance.MaxChapter; i++)
			{
				for (int j = 1; j <= 2; j++)
				{
					HeroSpiritConfig skill = HeroSpiritConfigCategory.Instance.GetSkill(i, j);
					if (!(skill == null) && !skill.Disable)
					{
						int star = self.HeroSpiritContainer.GetEns(plan, skill.Id)?.Star ?? 0;
						if (star > 0)
						{
							int skillId = skill.GetSkillId();
							// Star 1 keeps the base skill id. A higher star is appended as the
							// last decimal digit, so base 5012 at star 3 becomes 50123.
							if (star > 1)
							{
								skillId = skillId * 10 + star;
							}
							// The list is created only when the first starred skill is found, so
							// the "HeroSpiritSkill" key stays absent when no skill has a star.
							if (skillIds == null)
							{
								skillIds = new List<int>();
							}
							skillIds.Add(skillId);
						}
					}
				}
			}
			if (skillIds != null)
			{
				data.Set(ekey + "Skill", skillIds);
			}
		}

		/// <summary>
		/// Stores the exported team under "team". When no &gt; 0 and GetTeam(no) finds a team, that
		/// team is used. Otherwise the default team for teamType is used, and a team must exist for
		/// it. The team's LinkTeam is followed once and not further. The export is given "slots",
		/// the ids of every unlocked unit slot in config order.
		/// </summary>
		private static void BuildSimpleTeamData(this Player self, DData data, TeamType teamType, int no = 0)
		{
			TeamEns teamEns = null;
			if (no > 0)
			{
				teamEns = self.GetTeam(no);
			}
			if (teamEns == null)
			{
				teamEns = self.GetTeam(teamType);
			}
			if (teamEns.LinkTeam > 0)
			{
				teamEns = self.GetTeam(teamEns.LinkTeam);
			}
			DData teamInfo = teamEns.ExportInfos();
			List<int> unlockedSlots = new List<int>();
			foreach (UnitSlotConfig value in UnitSlotConfigCategory.Instance.Values)
			{
				if (self.IsSlotUnlock(value.Id))
				{
					unlockedSlots.Add(value.Id);
				}
			}
			teamInfo.Set("slots", unlockedSlots);
			data.Set("team", teamInfo);
		}

		/// <summary>
		/// Rewrites "SlotInfos" for BossRise and keeps the slot order. Slots whose IID matches no
		/// unit, or a unit that is not a hero, pass through unchanged. For heroes whose configured
		/// quality is Orange, the slot's quality is raised to at least 44. The slot's level becomes
		/// the greater of 205 and the unit's own level, so level 180 becomes 205 and level 230
		/// stays 230. The same slot DData objects are edited in place.
		/// </summary>
		private static void BuildBossRiseSlotInfos(this Player self, DData teamDb)
		{
			List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
			if (slotInfos == null)
			{
				return;
			}
			List<DData> result = new List<DData>();
			foreach (DData slotInfo in slotInfos)
			{
				UnitEns unit = self.GetUnit(slotInfo.QueryLong("IID", 0L));
				if (unit == null)
				{
					result.Add(slotInfo);
				}
				else if (!unit.IsHero())
				{
					result.Add(slotInfo);
				}
				else
				{
					// The Orange test uses the unit's configured quality, not the quality saved in
					// the slot.
					int quality = UnitConfigCategory.Instance.Get(unit.UnitId).Quality;
					int slotQuality = slotInfo.QueryInt("Quality", 0);
					int slotLevel = slotInfo.QueryInt("Level", 0);
					if (quality == (int)Quality.Orange)
					{
						slotQuality = (slotQuality.IsQualitySmaller(44) ? 44 : slotQuality);
						slotLevel = ((205 > unit.Level) ? 205 : unit.Level);
						slotInfo.Set("Quality", slotQuality);
						slotInfo.Set("Level", slotLevel);
						result.Add(slotInfo);
					}
					else
					{
						result.Add(slotInfo);
					}
				}
			}
			teamDb.Set("SlotInfos", result);
		}

		/// <summary>
		/// Adds "BossRiseEquipDate", which maps each hero slot's IID string to one equip entry per
		/// equip type. An equipped item of Red quality or higher keeps its id, level, star, awake
		/// and SLevel. Anything else is replaced by the default Red hero equip for that position,
		/// with all stats at 0. Slots whose unit is missing or is not a hero get no entry.
		/// </summary>
		private static void BuildBossRiseEquipData(this Player self, DData teamDb)
		{
			List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
			DData equipDates = new DData();
			if (slotInfos != null)
			{
				using (List<DData>.Enumerator enumerator = slotInfos.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DData slotInfo = enumerator.Current;
						long iid = slotInfo.QueryLong("IID", 0L);
						UnitEns unit = self.GetUnit(iid);
						if (unit == null)
						{
							continue;
						}
						if (!unit.IsHero())
						{
							continue;
						}
						int position = 0;
						List<DData> equips = new List<DData>();
						// One entry per equip type, in GlobalConstant.EquipTypes order. position
						// follows that order, so reordering the list changes which default equip
						// fills each position.
						foreach (EquipType equipType in GlobalConstant.EquipTypes)
						{
							int equipId = 0;
							int level = 0;
							int star = 0;
							int awake = 0;
							int sLevel = 0;
							DData equip = new DData();
							HeroEquipEns equipEns = unit.GetEquipEns(equipType, combineAll: true);
							if (equipEns != null && ItemConfigCategory.Instance.GetItemQuality(equipEns.ClassId).IsGreaterOrEqual(Quality.Red))
							{
								equipId = equipEns.ClassId;
								level = equipEns.Level;
								star = equipEns.Star;
								awake = equipEns.Awake;
								sLevel = equipEns.SLevel;
							}
							else
							{
								// position counts from 0, while GetHeroEquip is given position +
								// 1, so the first equip type asks for position 1.
								equipId = ItemConfigCategory.Instance.GetHeroEquip(position + 1, Quality.Red);
							}
							equip.Set("EquipId", equipId);
							equip.Set("lv", level);
							equip.Set("st", star);
							equip.Set("ak", awake);
							equip.Set("slv", sLevel);
							equips.Add(equip);
							position++;
						}
						equipDates.Add(iid.ToString(), equips);
					}
				}
			}
			teamDb.Add("BossRiseEquipDate", equipDates);
		}

		/// <summary>
		/// If the HeroPoetryChallenge team holds the chapter's unit and that unit's Type is 10, the
		/// chapter's holyItem is written as "ThemeHeroHolyItemLv" into playerTeam's "team". In that
		/// case playerTeam must contain "team". The same playerTeam instance is returned, changed
		/// in place.
		/// </summary>
		public static DData GetHeroPoetryTeamDb(this Player self, DData playerTeam, int id)
		{
			HeroPoetryChapterConfig heroPoetryChapterConfig = HeroPoetryChapterConfigCategory.Instance.Get(id);
			UnitEns unitByUnitId = self.GetTeam(TeamType.HeroPoetryChallenge).GetUnitByUnitId(heroPoetryChapterConfig.UnitId);
			if (unitByUnitId != null && unitByUnitId.Type == 10)
			{
				DData team = playerTeam.QueryData("team");
				team.Set("ThemeHeroHolyItemLv", heroPoetryChapterConfig.holyItem);
				playerTeam.Set("team", team);
			}
			return playerTeam;
		}

		/// <summary>
		/// Rewrites "SlotInfos" for GodFall in the same way BuildBossRiseSlotInfos does, but with
		/// other targets. A hero whose configured quality is Orange and whose own quality is below
		/// Gold gets the fixed Gold-equivalent quality from UnitQualityConfig; otherwise its own
		/// quality is kept. The level is then the greater of the fixed level for that quality (with
		/// 255 passed) and the unit's level.
		/// </summary>
		private static void BuildGodFallSlotInfos(this Player self, DData teamDb)
		{
			List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
			if (slotInfos == null)
			{
				return;
			}
			List<DData> result = new List<DData>();
			foreach (DData slotInfo in slotInfos)
			{
				UnitEns unit = self.GetUnit(slotInfo.QueryLong("IID", 0L));
				if (unit == null)
				{
					result.Add(slotInfo);
				}
				else if (!unit.IsHero())
				{
					result.Add(slotInfo);
				}
				else
				{
					int quality = UnitConfigCategory.Instance.Get(unit.UnitId).Quality;
					int slotQuality = slotInfo.QueryInt("Quality", 0);
					int slotLevel = slotInfo.QueryInt("Level", 0);
					if (quality == (int)Quality.Orange)
					{
						// The quality is taken from the unit, so the value read from the slot one
						// line earlier is replaced here.
						slotQuality = ((unit.Quality.IsQualitySmaller(Quality.Gold) ? UnitQualityConfigCategory.Instance.GetFixQuality(unit.UnitId, (int)Quality.Gold) : unit.Quality));
						slotLevel = Math.Max(UnitQualityConfigCategory.Instance.GetFixLevel(unit.UnitId, slotQuality, 255), unit.Level);
						slotInfo.Set("Quality", slotQuality);
						slotInfo.Set("Level", slotLevel);
						result.Add(slotInfo);
					}
					else
					{
						result.Add(slotInfo);
					}
				}
			}
			teamDb.Set("SlotInfos", result);
		}

		/// <summary>
		/// Builds the same per-hero equip lists as BuildBossRiseEquipData, using the same
		/// Red-or-default rule, but stores them under "GodFallEquipDate".
		/// </summary>
		private static void BuildGodFallEquipData(this Player self, DData teamDb)
		{
			List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false);
			DData equipDates = new DData();
			if (slotInfos != null)
			{
				using (List<DData>.Enumerator enumerator = slotInfos.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						DData slotInfo = enumerator.Current;
						long iid = slotInfo.QueryLong("IID", 0L);
						UnitEns unit = self.GetUnit(iid);
						if (unit == null)
						{
							continue;
						}
						if (!unit.IsHero())
						{
							continue;
						}
						int position = 0;
						List<DData> equips = new List<DData>();
						foreach (EquipType equipType in GlobalConstant.EquipTypes)
						{
							int equipId = 0;
							int level = 0;
							int star = 0;
							int awake = 0;
							int sLevel = 0;
							DData equip = new DData();
							HeroEquipEns equipEns = unit.GetEquipEns(equipType, combineAll: true);
							if (equipEns != null && ItemConfigCategory.Instance.GetItemQuality(equipEns.ClassId).IsGreaterOrEqual(Quality.Red))
							{
								equipId = equipEns.ClassId;
								level = equipEns.Level;
								star = equipEns.Star;
								awake = equipEns.Awake;
								sLevel = equipEns.SLevel;
							}
							else
							{
								equipId = ItemConfigCategory.Instance.GetHeroEquip(position + 1, Quality.Red);
							}
							equip.Set("EquipId", equipId);
							equip.Set("lv", level);
							equip.Set("st", star);
							equip.Set("ak", awake);
							equip.Set("slv", sLevel);
							equips.Add(equip);
							position++;
						}
						equipDates.Add(iid.ToString(), equips);
					}
				}
			}
			teamDb.Add("GodFallEquipDate", equipDates);
		}

		/// <summary>
		/// Writes the maze's "Remains" and a "BuildEquipHoly" map. Each slot whose unit is of type
		/// MazeBattle gets "Eq", four equip ids, and "Hl", the maze holy item level. The i-th
		/// quality in MazeInfo.EquipQulity picks the default equip for position i+1. Positions not
		/// covered by that list stay 0. A missing "SlotInfos" is treated as an empty list, so
		/// "BuildEquipHoly" is still written as an empty DData.
		/// </summary>
		private static void BuildMazeBattleData(this Player self, DData teamDb)
		{
			teamDb.Set("Remains", self.MazeInfo.Remains);
			DData equipHoly = new DData();
			List<DData> slotInfos = teamDb.QueryDataList("SlotInfos", false) ?? new List<DData>();
			using (List<DData>.Enumerator enumerator = slotInfos.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DData slotInfo = enumerator.Current;
					UnitEns unit = self.GetUnit(slotInfo.QueryLong("IID", 0L));
					if (unit == null)
					{
						continue;
					}
					if (unit.Type != (int)UnitType.MazeBattle)
					{
						continue;
					}
					int position = 1;
					int[] equipIds = new int[4];
					foreach (int quality in self.MazeInfo.EquipQulity)
					{
						equipIds[position - 1] = ItemConfigCategory.Instance.GetHeroEquip(position, (Quality)quality);
						position++;
					}
					equipHoly.Set(slotInfo.QueryLong("IID", 0L).ToString(), new DData("Eq", equipIds, "Hl", self.MazeInfo.HolyItemLv));
				}
			}
			teamDb.Set("BuildEquipHoly", equipHoly);
		}

		/// <summary>
		/// Returns the number of shape-skill slots unlocked at the current ArtisanLevel, or 0 when
		/// that level has no ShapeFactory row.
		/// </summary>
		public static int GetShapeUnlockSlot(this Player self)
		{
			return ShapeFactoryConfigCategory.Instance.Get(self.Profile.ArtisanLevel)?.Slot ?? 0;
		}

		/// <summary>
		/// Compares slot as a count: with 3 slots unlocked, slot 3 passes and slot 4 fails.
		/// CheckSetShapeSkill instead treats its slot as a 0-based index.
		/// </summary>
		public static bool CheckShapeSlotUnlock(this Player self, int slot)
		{
			return self.GetShapeUnlockSlot() >= slot;
		}

		/// <summary>
		/// Returns the first failed requirement for the next artisan level, or null. The level
		/// counts as maxed once it reaches the config Count, which assumes rows with ids 1..Count.
		/// The checks run in order for exp, then gold, then diamond, and nothing is spent here.
		/// </summary>
		public static string CheckArtisanUpgrade(this Player self)
		{
			int count = ShapeFactoryConfigCategory.Instance.Count;
			if (self.Profile.ArtisanLevel >= count)
			{
				return "ArkLab_Max_Level";
			}
			ShapeFactoryConfig shapeFactoryConfig = ShapeFactoryConfigCategory.Instance.Get(self.Profile.ArtisanLevel + 1);
			if (!self.CheckCost(CostType.ArtisanExp, shapeFactoryConfig.Exp))
			{
				return "ArkLab_Exp_NoEnough";
			}
			if (!self.CheckCost(CostType.Gold, shapeFactoryConfig.Gold))
			{
				return "NotEnough_Gold";
			}
			if (!self.CheckCost(CostType.Diamond, shapeFactoryConfig.Diamond))
			{
				return "NotEnough_Diamond";
			}
			return null;
		}

		/// <summary>
		/// Counts how many CollectionSlots thresholds CollectValue reaches. With thresholds [100,
		/// 300, 600] and a value of 350, the result is 2. Each threshold is compared on its own, so
		/// the array does not have to be sorted.
		/// </summary>
		public static int GetCollectUnlockSlot(this Player self)
		{
			int slotCount = 0;
			int collectValue = self.Profile.CollectValue;
			int[] collectionSlots = CommonConfig.CollectionSlots;
			for (int i = 0; i < collectionSlots.Length; i++)
			{
				if (collectValue >= collectionSlots[i])
				{
					slotCount++;
				}
			}
			return slotCount;
		}

		/// <summary>
		/// Returns the 0-based slot index of skill, or -1 when the skill is not in that team type's
		/// list.
		/// </summary>
		public static int GetSkillSlot(this Player self, int skill, int teamType)
		{
			return self.GetSkillSlots(teamType)?.IndexOf(skill) ?? (-1);
		}

		/// <summary>
		/// Returns 0 when slot is past the end of the list, the same value used to mark an empty
		/// slot.
		/// </summary>
		public static int GetSkill(this Player self, int slot, int teamType)
		{
			List<int> skillSlots = self.GetSkillSlots(teamType);
			if (skillSlots != null && skillSlots.Count > slot)
			{
				return skillSlots[slot];
			}
			return 0;
		}

		/// <summary>
		/// Stores skill at a 0-based slot. Team types that are not multi-skill mutex write to the
		/// shared key "0". The list is padded with zeros until it can hold slot, so an empty list
		/// with slot 2 becomes [0, 0, skill].
		/// </summary>
		public static void SetSlotSkill(this Player self, int slot, int skill, int teamType)
		{
			if (self.Profile.SkillSlotsData == null)
			{
				self.Profile.SkillSlotsData = new DData();
			}
			if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
			{
				teamType = 0;
			}
			List<int> list;
			if (self.Profile.SkillSlotsData.ContainsKey(teamType.ToString()))
			{
				list = self.Profile.SkillSlotsData.QueryIntList(teamType.ToString());
				if (list == null)
				{
					list = new List<int>();
				}
			}
			else
			{
				list = new List<int>();
			}
			for (int i = list.Count; i <= slot; i++)
			{
				list.Add(0);
			}
			list[slot] = skill;
			self.Profile.SkillSlotsData.Set(teamType.ToString(), list);
			// Assigns the property to itself after the in-place change so that the SkillSlotsData
			// setter runs on the updated data.
			self.Profile.SkillSlotsData = self.Profile.SkillSlotsData;
		}

		/// <summary>
		/// Returns the first usable empty slot index, or -1 when there is none. The limit is the
		/// shape unlock count, lowered to the team's CastleSkill when that is positive and smaller.
		/// For example, with unlock 4 and CastleSkill 3, [7,0,9] gives 1, [7,8] gives 2 (the next
		/// slot to append), and [7,8,9] gives -1.
		/// </summary>
		public static int GetFreeSlot(this Player self, int teamType)
		{
			int shapeUnlockSlot = self.GetShapeUnlockSlot();
			List<int> skillSlots = self.GetSkillSlots(teamType);
			if (skillSlots == null)
			{
				if (shapeUnlockSlot <= 0)
				{
					return -1;
				}
				return 0;
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null && config.CastleSkill > 0 && config.CastleSkill < shapeUnlockSlot)
			{
				shapeUnlockSlot = config.CastleSkill;
			}
			int count = Math.Min(shapeUnlockSlot, skillSlots.Count);
			for (int i = 0; i < count; i++)
			{
				if (skillSlots[i] <= 0)
				{
					return i;
				}
			}
			if (skillSlots.Count < shapeUnlockSlot)
			{
				return skillSlots.Count;
			}
			return -1;
		}

		/// <summary>
		/// Uses the same limit as GetFreeSlot and returns true exactly when GetFreeSlot would
		/// return an index of 0 or more.
		/// </summary>
		public static bool CheckEmptySlot(this Player self, int teamType)
		{
			int shapeUnlockSlot = self.GetShapeUnlockSlot();
			List<int> skillSlots = self.GetSkillSlots(teamType);
			if (skillSlots == null)
			{
				return shapeUnlockSlot > 0;
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null && config.CastleSkill > 0 && config.CastleSkill < shapeUnlockSlot)
			{
				shapeUnlockSlot = config.CastleSkill;
			}
			if (skillSlots.Count < shapeUnlockSlot)
			{
				return true;
			}
			shapeUnlockSlot = Math.Min(shapeUnlockSlot, skillSlots.Count);
			for (int i = 0; i < shapeUnlockSlot; i++)
			{
				if (skillSlots[i] <= 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps the skill to its shape through config. Returns the shape's Star + 1 when the player
		/// owns that shape, otherwise 0.
		/// </summary>
		public static int GetShapeSkillLevel(this Player self, int skillId)
		{
			int shapeBySkill = ShapesConfigCategory.Instance.GetShapeBySkill(skillId);
			ShapeEns shapeEns = self.ShapeContainer.Get(shapeBySkill);
			if (shapeEns == null)
			{
				return 0;
			}
			return shapeEns.Star + 1;
		}

		/// <summary>
		/// Never returns null. Creates SkillSlotsData on the profile if it is missing. When nothing
		/// is stored for the key, a fresh empty list is returned that is not stored, so changes
		/// must go through SetSlotSkill to persist.
		/// </summary>
		public static List<int> GetSkillSlots(this Player self, int teamType)
		{
			if (self.Profile.SkillSlotsData == null)
			{
				self.Profile.SkillSlotsData = new DData();
			}
			if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
			{
				teamType = 0;
			}
			if (self.Profile.SkillSlotsData.ContainsKey(teamType.ToString()))
			{
				List<int> list = self.Profile.SkillSlotsData.QueryIntList(teamType.ToString());
				if (list == null)
				{
					list = new List<int>();
				}
				return list;
			}
			return new List<int>();
		}

		/// <summary>
		/// Maps the team number to its type and deletes that type's slot list only for
		/// multi-skill-mutex types. Other types share key "0", which is left untouched. The profile
		/// property is reassigned so its setter runs.
		/// </summary>
		public static void DelSkillSlots(this Role self, int teamNo)
		{
			TeamType teamType = TeamConfig.GetTeamType(teamNo);
			if (TeamConfig.IsMultiSkillMutex(teamType))
			{
				DData skillSlotsData = self.Profile.SkillSlotsData;
				if (skillSlotsData != null)
				{
					skillSlotsData.Remove(((int)teamType).ToString());
					self.Profile.SkillSlotsData = skillSlotsData;
				}
			}
		}

		/// <summary>
		/// Returns an error key or null. The checks run in order: the skill's shape is owned; slot
		/// is a 0-based index below the unlock count (with 3 unlocked, slots 0..2 pass); slot is
		/// below the team's CastleSkill cap when that cap is positive; and, for teams with
		/// SkillMutex, no other team in the group already uses the skill.
		/// </summary>
		public static string CheckSetShapeSkill(this Player self, int slot, int skillId, int teamType)
		{
			if (self.GetShapeSkillLevel(skillId) <= 0)
			{
				return "ArkLab_SkillLock";
			}
			if (self.GetShapeUnlockSlot() <= slot)
			{
				return "ArkLab_Slot_Lock";
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null)
			{
				if (config.CastleSkill > 0 && config.CastleSkill <= slot)
				{
					return "ArkLab_Slot_Limit";
				}
				if (config.SkillMutex && self.CheckSkillSlotsMutex(teamType, skillId))
				{
					return "ArkLab_Slot_Mutex";
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the team id from the type. If its config has SkillMutex, returns true when any
		/// other team in the same config Group, with the own id excluded, has skillId in its slot
		/// list. Returns false when the config is missing, mutex is off or the group has no
		/// configs.
		/// </summary>
		public static bool CheckSkillSlotsMutex(this Player self, int teamType, int skillId)
		{
			int team = TeamConfig.GetTeam((TeamType)teamType);
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(team);
			if (config != null && config.SkillMutex)
			{
				List<RoleTeamConfig> configs = RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
				if (configs != null)
				{
					foreach (RoleTeamConfig item in configs)
					{
						if (item.Id != team && self.GetSkillSlots((int)item.TeamType).Contains(skillId))
						{
							return true;
						}
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Like CheckSkillSlotsMutex, but the team's own slots count too. Teams without a mutex
		/// config fall back to checking only their own list.
		/// </summary>
		public static bool CheckSkillIsConfig(this Player self, int teamType, int skillId)
		{
			int team = TeamConfig.GetTeam((TeamType)teamType);
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig(team);
			if (config != null && config.SkillMutex)
			{
				List<RoleTeamConfig> configs = RoleTeamConfigCategory.Instance.GetConfigs(config.Group);
				if (configs != null)
				{
					foreach (RoleTeamConfig item in configs)
					{
						if (self.GetSkillSlots((int)item.TeamType).Contains(skillId))
						{
							return true;
						}
					}
					return false;
				}
			}
			List<int> skillSlots = self.GetSkillSlots(teamType);
			if (skillSlots == null)
			{
				return false;
			}
			return skillSlots.Contains(skillId);
		}

		/// <summary>
		/// Uses the stored "cp" profile value when it is positive. Otherwise it falls back to the
		/// pool config chosen for the current server day and game time.
		/// </summary>
		public static int GetCollectionPool(this Player self)
		{
			int @int = self.Profile.GetInt("cp");
			if (@int <= 0)
			{
				return self.GetCollectionPoolConfig().Id;
			}
			return @int;
		}

		public static RemnantPoolConfig GetCollectionPoolConfig(this Player self)
		{
			return RemnantPoolConfigCategory.Instance.GetPoolConfig(self.Daily.ServerDay, DateMgr.Game.Now);
		}

		/// <summary>
		/// Returns the 0-based slot index of the collection skill, or -1 when it is not in that
		/// team type's list.
		/// </summary>
		public static int GetCollectionSkillSlot(this Player self, int skill, int teamType)
		{
			return self.GetCollectionSkills(teamType)?.IndexOf(skill) ?? (-1);
		}

		public static int GetCollectionSkill(this Player self, int slot, int teamType)
		{
			List<int> collectionSkills = self.GetCollectionSkills(teamType);
			if (collectionSkills != null && collectionSkills.Count > slot)
			{
				return collectionSkills[slot];
			}
			return 0;
		}

		/// <summary>
		/// Works like SetSlotSkill but on CollectionSkillsData: key "0" for non-mutex types, zero
		/// padding up to slot, and a self-assignment so the setter runs.
		/// </summary>
		public static void SetCollectionSkill(this Player self, int slot, int skill, int teamType)
		{
			if (self.Profile.CollectionSkillsData == null)
			{
				self.Profile.CollectionSkillsData = new DData();
			}
			if (!TeamConfig.IsMultiSkillMutex((TeamType)teamType))
			{
				teamType = 0;
			}
			List<int> list;
			if (self.Profile.CollectionSkillsData.ContainsKey(teamType.ToString()))
			{
				list = self.Profile.CollectionSkillsData.QueryIntList(teamType.ToString());
				if (list == null)
				{
					list = new List<int>();
				}
			}
			else
			{
				list = new List<int>();
			}
			for (int i = list.Count; i <= slot; i++)
			{
				list.Add(0);
			}
			list[slot] = skill;
			self.Profile.CollectionSkillsData.Set(teamType.ToString(), list);
			self.Profile.CollectionSkillsData = self.Profile.CollectionSkillsData;
		}

		/// <summary>
		/// Works like GetFreeSlot, using the collection unlock count capped by the team's
		/// CollectSkill when that is positive and smaller.
		/// </summary>
		public static int GetCollectionFreeSlot(this Player self, int teamType)
		{
			int collectUnlockSlot = self.GetCollectUnlockSlot();
			List<int> collectionSkills = self.GetCollectionSkills(teamType);
			if (collectionSkills == null)
			{
				if (collectUnlockSlot <= 0)
				{
					return -1;
				}
				return 0;
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null && config.CollectSkill > 0 && config.CollectSkill < collectUnlockSlot)
			{
				collectUnlockSlot = config.CollectSkill;
			}
			int count = Math.Min(collectUnlockSlot, collectionSkills.Count);
			for (int i = 0; i < count; i++)
			{
				if (collectionSkills[i] <= 0)
				{
					return i;
				}
			}
			if (collectionSkills.Count < collectUnlockSlot)
			{
				return collectionSkills.Count;
			}
			return -1;
		}

		/// <summary>
		/// Uses the same limit as GetCollectionFreeSlot and is true exactly when that method would
		/// return an index of 0 or more.
		/// </summary>
		public static bool CheckEmptyCollectionSlot(this Player self, int teamType)
		{
			int collectUnlockSlot = self.GetCollectUnlockSlot();
			List<int> collectionSkills = self.GetCollectionSkills(teamType);
			if (collectionSkills == null)
			{
				return collectUnlockSlot > 0;
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null && config.CollectSkill > 0 && config.CollectSkill < collectUnlockSlot)
			{
				collectUnlockSlot = config.CollectSkill;
			}
			if (collectionSkills.Count < collectUnlockSlot)
			{
				return true;
			}
			collectUnlockSlot = Math.Min(collectUnlockSlot, collectionSkills.Count);
			for (int i = 0; i < collectUnlockSlot; i++)
			{
				if (collectionSkills[i] <= 0)
				{
					return true;
				}
			}
			return false;
		}

		public static int GetCollectionSkillLevel(this Player self, int skillId)
		{
			// A collection skill's level is the level of the collection group it belongs to, so 0
			// means the group has not been raised and the skill counts as locked.
			int skillGroup = CollectionGroupConfigCategory.Instance.GetSkillGroup(skillId);
			return self.GetCollectionGroupStar(skillGroup);
		}

		public static int GetCollectionGroupStar(this Player player, int group)
		{
			return player.Profile.GetCollectionGroupLevel(group);
		}

		/// <summary>
		/// Applies the collection counterparts of CheckSetShapeSkill's rules in the same order: the
		/// skill's group level is above zero, the slot is below the collect unlock count, the slot
		/// is below the team's CollectSkill cap when that is positive, and for teams with
		/// SkillMutex, the collection mutex check.
		/// </summary>
		public static string CheckSetCollectionSkill(this Player self, int slot, int skillId, int teamType)
		{
			if (self.GetCollectionSkillLevel(skillId) <= 0)
			{
				return "Collection_SkillLock";
			}
			if (self.GetCollectUnlockSlot() <= slot)
			{
				return "Collection_Slot_Lock";
			}
			RoleTeamConfig config = RoleTeamConfigCategory.Instance.GetConfig((TeamType)teamType);
			if (config != null)
			{
				if (config.CollectSkill > 0 && config.CollectSkill <= slot)
				{
					return "Collection_Slot_Limit";
				}
				if (config.SkillMutex && self.CheckCollectionSkillSlotsMutex(teamType, skillId))
				{
					return "Collection_Slot_Mutex";
				}
			}
			return null;
		}
	}
}
