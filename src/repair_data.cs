/*
 * Resets one area of game data, chosen by the "module" query argument, as an admin command. Handle
 * runs on the player's own server: most modules clear or rewrite that player's stored state, then
 * call the matching CultivateData refresh so attributes are recomputed from the cleared values,
 * and often queue an extra message through AddExtraMessage. The zone modules (zonedan, zonecup,
 * zonegod, themeBoss) are forwarded with the same arguments through SendZone, and ProcessZone
 * performs the reset there. The area modules reset the local play service first, then forward to
 * ProcessArea. An unrecognised module returns a CommonError response, and every completed case
 * returns Success.
 */
using System.Collections.Generic;
using System;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// Admin command registered through IGMCommand; the same class handles the local, zone and area
	/// stages of a reset.
	/// </summary>
	public class repair_data: IGMCommand
	{
		/// <summary>
		/// Returns early only for forwarded or handler-driven modules; every other case breaks out
		/// of the switch and falls through to the shared Success return.
		/// </summary>
		public override async ETTask<DData> Handle(Player player, DData args)
		{
			var module = args.QueryString("module");
            switch (module)
            {
                case "rewardboard":
					player.Daily.RewardBoardRefreshTimes = 0;
					break;
                case "artifact":
					ClearCollection(player);
					break;
				case "mtask":
				{
					// Sets the level of every configured main task back to 0. It then zeroes the
					// daily record of each pooled daily task and the Activity group record, and
					// finally the daily Active counter.
					foreach (var data in TaskMainConfigCategory.Instance.GetAllMainTaskConfig())
                    {
                        player.TaskInfo.SetTaskLevel(data.Key, 0);
                    }

					var pool = TaskPoolConfigCategory.Instance.GetDailyTasks();
                    foreach (var one in pool)
                    {
                        player.Role.SetDailyRecord(TaskGroupType.TaskPoolDaily, one.Key, 0);
                    }
                    player.Role.SetDailyRecord(TaskGroupType.Activity, 0);
                    player.Role.Daily.Active = 0;
					break;
				}
				case "explore":
					player.Role.ExploreClear();
					break;
				case "ark":
				{
					// The shape id 100 is written to every team, to the rebuilt shape container
					// (which then holds only that shape) and to the figure, so all three agree
					// after the reset.
					foreach (TeamEns team in player.Role.Teams.Values)
                    {
                        team.Shape = 100;
                    }
					player.Profile.ArtisanLevel = 1;
					player.Profile.SkillSlotsData = new DData();
					player.Role.ShapeContainer.Clear();
					player.Role.ShapeContainer.AddShape(100);

					player.Role.SetTaskRecord(1035, 0);
					player.Role.SetRecord(RecordType.ArkSec, 1);
					player.Figure.Shape = 100;

					foreach (var shapeConfigId in ShapeFetterConfigCategory.Instance.Keys)
                    {
                        player.Profile.SetShapeFetterLevel(shapeConfigId, 0);
                    }
					// Both refreshes come after the fetter levels are zeroed and the container is
					// rebuilt, so the recomputed attributes reflect the reset state.
					player.Role.CultivateData.RefreshShapeFetter();
					player.Role.CultivateData.RefreshShapesAttr();
					break;
				}
				case "adventure":
					ClearAdventure(player);
					break;
				case "question":
					// QuestionRightTime is removed entirely, while the other two question records
					// are set to false.
					player.SetRecord(RecordType.Question, false);
					player.RemoveRecord(RecordType.QuestionRightTime);
					player.SetRecord(RecordType.QuestionContinue, false);
					break;
				case "profitdata":
					player.FixPlayerAttrs();
					break;
				case "playerattr":
					ReCalcPlayerAttrs(player);
					break;
				case "ladderrest":
					// Unlike the other cases, ResetLadder wipes the shared ladder storage and
					// ranking, not just this player's entry.
					await ResetLadder(player);
					break;
				case "figure":
				{
					var heroes = UnitConfigCategory.Instance.GetAllHero();
					foreach (var config in heroes)
					{
						int icon = FigureItemConfigCategory.Instance.GetUnitIcon(config);
						// The HasRecord(1509) check is repeated for every hero. If the player
						// lacks that record, no icon is granted; heroes whose icon is 0 or less
						// are always skipped.
						if (icon > 0 && player.HasRecord(1509))
                        {
							player.Profile.SetGotHeadIcon(icon);
                        }
					}
					break;
				}
				case "lode":
				{
					foreach (LodeEns lode in player.Lodes.Values)
					{
						lode.Clear();
					}
					break;
				}
				case "thrones":
				{
					player.Thrones.Clear();
					break;
				}
				case "trial":
				{
					player.Trial.RefreshData(player);
					break;
				}
				case "powerchip":
				{
					player.PowerChip.Clear();
					player.Role.CultivateData.RefreshEngineAttr();
					player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.MysteryNum);
					break;
				}
				case "zodiac":
				{
					player.Zodiac.Clear();
					player.Role.CultivateData.RefreshZodiacAttr();
					player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.ZodiacStarCount);
					break;
				}
				case "refreshengine":
				{
					// Crystals are reset up to the highest engine level id before the level is set
					// to 0. The refresh then recomputes engine attributes from both.
					player.Profile.ResetEngineCrystal(EngineLevelConfigCategory.Instance.MaxId);
					player.Profile.EngineLevel = 0;
					player.Role.CultivateData.RefreshEngineAttr();
					player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.MysteryNum);
					break;
				}
				case "exercise":
				{
					foreach (var config in ExerciseRewardConfigCategory.Instance.Values)
					{
						player.Profile.SetExerciseReward(config.Id, false);
					}
					foreach (var config in ExerciseDataConfigCategory.Instance.Values)
					{
						player.Profile.SetExercise(config.Id, false);
					}
					break;
				}
				case "dailysign":
				{
					var dailySign = player.Role.GetActivity<ActivityDailySign>(ActivityType.DailySign);
					// Both bonus flag sets are cleared on the daily sign activity. ProgValue is
					// then set one past Times, so Times 3 gives ProgValue 4.
					Activity.BonusFlag.Clear(dailySign);
					Activity.VipBonusFlag.Clear(dailySign);
					dailySign.Loops = 0;
					dailySign.DailyTimes = 0;
					dailySign.ProgValue = dailySign.Times + 1;
					break;
				}
				case "draw":
				{
					// Slots 0 through 3 of the ShapeDrawSkin record are each set to false, one
					// call per slot.
					player.SetRecord(RecordType.ShapeDrawSkin, 0, false);
					player.SetRecord(RecordType.ShapeDrawSkin, 1, false);
					player.SetRecord(RecordType.ShapeDrawSkin, 2, false);
					player.SetRecord(RecordType.ShapeDrawSkin, 3, false);

					player.SetRecord(RecordType.SkinDrawSSR, false);
					player.SetRecord(RecordType.SkinDrawSSSR, false);

					player.DrawInfo.TotalNormalTimes = 0;
					player.DrawInfo.TotalNormalDiamondTimes = 0;
					player.DrawInfo.TotalNormalTokenTimes = 0;
					player.DrawInfo.GuardNormalTimes = 0;
					player.DrawInfo.OrangeSSSNormalTimes = 0;
					player.DrawInfo.DimmingNormalTimes = 0;

					player.SetRecord(RecordType.DrawGoldUpTimes, 0);
					player.SetRecord(RecordType.DrawGoldShapeUpTimes, 0);

					player.SetRecord(RecordType.DrawSSR, false);
					player.SetRecord(RecordType.GodDrawSSR, false);
					player.SetRecord(RecordType.GoldDrawSSR, false);

					player.DrawInfo.TotalRaceTimes = 0;
					player.SetRecord(RecordType.DrawShape, false);
					player.SetRecord(RecordType.DrawGod, false);

					player.SetRecord(RecordType.DrawWeaponLevelUpSeed, 0);
					player.SetRecord(RecordType.DrawWeaponSeed, 0);
					break;
				}
				case "castlepeakreset":
				{
					// castlepeakreset passes false and castlepeakclear passes true; otherwise the
					// two cases call the same reset on the shared CastlePeak component.
					CastlePeakSystem.Reset(SingleComponent<CastlePeakComponent>.Instance, false);
					break;
				}
				case "castlepeakclear":
				{
					CastlePeakSystem.Reset(SingleComponent<CastlePeakComponent>.Instance, true);
					break;
				}
				case "areatrain":
				{
					// The local play service is reset first. The same args are then sent to the
					// area service under the "repair_data" command, where ProcessArea handles
					// "areatrain", and that reply is returned in place of Success.
					await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, AreaTrainConfig.AreaTrainService);
					return await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, AreaTrainConfig.AreaTrainService, "repair_data", args);
				}
				case "areatrainrole":
				{
					player.CastleTrainCampInfo.Clear();
					break;
				}
				case "areagodfall":
				{
					await PlayServiceSystem.ResetAsync(SingleComponent<PlayServiceComponent>.Instance, AreaGodFallConfig.AreaGodFallService);
					return await DebugComponentSystem.SendArea(SingleComponent<DebugComponent>.Instance, AreaGodFallConfig.AreaGodFallService, "repair_data", args);
				}
				case "areagodfallrole":
				{
					player.Role.GodFallInfo.Clear();
					break;
				}
				case "horn":
				{
					GameWorldSystem.ClearPassTohne(GameWorld.I);
					break;
				}
				case "emblem":
				{
					// Equipped emblems are first replaced with 0 on their equipping unit, so no
					// unit still points at an emblem after the collection is cleared.
					foreach (EmblemEns emblem in player.Role.Emblems.Values)
					{
						if (emblem.IsEquip)
						{
							var unit = player.Role.GetUnit(emblem.Equiper);
							unit.ReplaceEmblem(emblem.IID, 0);
						}
					}
					player.Role.Emblems.Clear();
					break;
				}
				case "homeguard":
				{
					player.HomeGuardInfo.Level = 0;
					player.HomeGuardInfo.EndlessLevel = 0;
					// BattleNum is set to 5, unlike the other fields, which go to 0 or empty.
					player.HomeGuardInfo.BattleNum = 5;
					player.HomeGuardInfo.Slots = new DData();
					player.HomeGuardInfo.EndlessReward = 0;
					foreach (var config in HomeGuardLevelConfigCategory.Instance.Values)
					{
						// For every level config and every reward index in
						// CommonConfig.HomeGuardReward, a flag is cleared only when CheckReward
						// reports it set.
						for (int i = 0; i < CommonConfig.HomeGuardReward.Length; i++)
						{
							if (player.HomeGuardInfo.CheckReward(config.Id, i))
							{
								player.HomeGuardInfo.SetReward(config.Id, i, false);
							}
						}
					}
					var list = player.SpecialUnit.GetUnitEnsList(UnitEnsType.HomeGuard);
					// GetUnitEnsList can return null when the player has no home guard units; the
					// removal loop is skipped in that case.
					if (list != null)
					{
						foreach (var ens in list)
						{
							player.RemoveSpecialUnit(ens.IID, "家园守卫");
						}
					}

					foreach (var config in HomeGuardHeroConfigCategory.Instance.Values)
					{
						// Only heroes marked IsStar are re-added. AddSpecialUnit fills iid by
						// reference, and the level is set to 1 only when the unit found under that
						// iid has Type 7.
						if (config.IsStar)
						{
							long iid = 0L;
							player.AddSpecialUnit(ref iid, config.Unit, "家园守卫", 7);
							var unit = player.GetUnit(iid);
							if (unit is { Type: 7 })
							{
								unit.Level = 1;
							}
						}
					}
					break;
				}
				case "trialtower":
				{
					// Both tower levels are set to 100 before OnDaily runs. The player is then
					// removed from the total-all and total-single rankings.
					player.TrialTowerInfo.SingleLevel = 100;
					player.TrialTowerInfo.AllLevel = 100;
					player.TrialTowerInfo.OnDaily();
					await Api.Rank.DeleteAsync(RankType.TrialTowerAllTotal, player.Guid, 0L);
					await Api.Rank.DeleteAsync(RankType.TrialTowerSingleTotal, player.Guid, 0L);
					break;
				}
				case "cacheDay":
				{
					Log.Info("关卡停留天数重置");
					player.Role.UpdateBattleLevelCache();
					break;
				}
				case "themeBoss":
				{
					Log.Info("活动Boss重置");
					// The local side only logs; ProcessZone reads "id" from the same args and
					// resets that theme.
					return await SendZone(args);
				}
				case "themeBossDamage":
				{
					Log.Info("活动Boss伤害增加");
					var id = args.QueryInt("id");
					// Adds the "damage" value to the ThemeBoss handler found by "id" and returns
					// that handler's response directly.
					return await ThemeComponentSystem.GetHandler<Theme_ThemeBoss>(SingleComponent<ThemeComponent>.Instance, id)
							.AddDamageAsync(player.Role, args.QueryLong("damage"));
				}
				case "cleargift":
				{
					player.Role.GiftPacks.Clear();
					break;
				}
				case "firstcharge":
				{
					player.SetRecord(RecordType.DoubleChargeValue, false);
					break;
				}
				// All three labels share one forwarding call; ProcessZone picks the component to
				// reset from the module name.
				case "zonedan":
				case "zonecup":
				case "zonegod":
				{
					return await SendZone(args);
				}
				case "heropoetry":
					player.Role.HeroPoetryInfo.Clear();
					break;
				case "fish":
				{
					player.FishingInfo.Clear();
					player.Fishs.Clear();
					player.FishingInfo.FreeBait = 0;
					// BalanceTime restarts at the start of the current game day, after FreeBait
					// has been zeroed.
					player.FishingInfo.BalanceTime = DateMgr.Game.GetDayStartTime();
					foreach (var fishConfig in FishConfigCategory.Instance.Values)
					{
						player.SetRecord(RecordType.AddFishToBig, fishConfig.Id, false);
					}

					player.Role.CultivateData.RefreshFishRodAttr();
					player.Role.CultivateData.RefreshFishsAttr();
					player.Role.SetTaskRecord(1122, 0);
					break;
				}
				case "title":
				{
					player.Figure.TitleLevel = 0;
					int maxId = TitleLevelTaskConfigCategory.Instance.MaxId;
					// Task ids run from 1 up to and including MaxId; for example, MaxId 5 clears
					// ids 1 to 5.
					for (int i = 1; i <= maxId; i++)
                    {
                        player.Profile.SetTitleTaskBonused(i, false);
                    }
					break;
				}
				case "nationalday":
				{
					// The pattern match skips the clear when the player has no national present
					// theme or it is not a ThemePresent.
					if (player.Role.GetThemeByType(ThemeType.NationalPresent) is ThemePresent instance)
					{
						instance.ClearBonused();
					}
					break;
				}
				case "resonance":
				{
					player.SetUnlock(RecordType.ResonanceEast, false);
					player.SetUnlock(RecordType.ResonanceNorth, false);
					player.SetUnlock(RecordType.ResonancePolar, false);
					player.ResonanceInfo.Clear();
					break;
				}
				case "maze":
				{
					// The maze team is dropped and rebuilt as a copy of the PVE team before the
					// maze data is refreshed.
					player.Role.Teams.Drop((int)TeamType.Maze);
					player.Role.Teams.CopyFromPve((int)TeamType.Maze);
					await player.MazeInfo.RefreshData(player);
					break;
				}
				case "collectionstele":
				{
					player.CollectionStele.Clear();
					player.Role.CultivateData.RefresshCollectSteleAttr();
					break;
				}
				case "herospirit":
				{
					// The shop may be absent, in which case only the spirit fields below are
					// reset.
					ShopEns shop = player.Shops.Get(ShopType.HeroSpiritCharge);
					if (shop != null)
                    {
						ShopExtension.RefreshShopGood(shop);
                    }
					player.HeroSpiritInfo.ResetTime = 0;
					player.HeroSpiritInfo.MaxAchieve = 0;
					// Chapters are numbered from 1 through MaxChapter inclusive.
					for (int i = 1; i <= HeroSpiritConfigCategory.Instance.MaxChapter; i++)
                    {
						player.HeroSpiritInfo.SetChapterResetTime(i, 0);
                    }
					break;
				}
				case "herospiritfull":
				{
					// Raises every enabled spirit of the current plan to its configured star,
					// creating missing entries and adding the items that level-up would have cost
					// to the plan's usage record.
					var container = player.HeroSpiritContainer;
					int plan = player.HeroSpiritInfo.Plan;
					var configs = HeroSpiritConfigCategory.Instance.GetAll();
					for (int i = 0; i < configs.Length; i++)
                    {
						var config = (HeroSpiritConfig)configs[i];
                        if (config.Disable)
                        {
							continue;
						}
						int ensId = HeroSpiritEns.GetEnsId(plan, config.Id);
						var ens = container.Get((long)ensId);
						int num = 0;
						if (ens == null)
                        {
							ens = container.New(RadixHelper.UID(ensId), new DData()) as HeroSpiritEns;
                        }
						if (config.IsSkill())
						{
							var skillConfig = HeroSpiritSkillConfigCategory.Instance.Get(config.Chapter);
							// The skill cost sums Needs[j] for each star from the current one up
							// to the target. For example, Star 1 to target 3 with Needs {5,10,20}
							// gives 10+20 = 30.
							for(int j = ens.Star; j < config.Star; j++)
							{
								// A missing skill config, or a Needs array shorter than the star
								// index, counts as 0 for that step.
								int needNum = skillConfig != null && skillConfig.Needs.Length > j ? skillConfig.Needs[j] : 0;
								num += needNum;
                            }
							player.HeroSpiritInfo.AddPlanItemUse(plan, PlayerTool.HeroSpiritSkill, num);
						}
                        else
						{
							// The non-skill count is the missing stars, plus one when the spirit
							// was not yet active. For example, an inactive spirit at 0 with a
							// target of 3 adds 4 of each needed item.
							num = config.Star - ens.Star;
							if (!ens.IsActive)
                            {
								num++;
							}
							for (int j = 0; j < config.Needs.Length; j++)
							{
								player.HeroSpiritInfo.AddPlanItemUse(plan, config.Needs[j], num);
							}
						}
						ens.IsActive = true;
						ens.Star = config.Star;

						// Runs after IsActive and Star are set, so the recalculation reads the new
						// values.
						ens.AfterEnsRefresh(); //触发属性重算
					}
					player.Role.CultivateData.RefreshHeroSpirit();
					player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.HeroSpiritNum);
					break;
				}
				case "herospiritfullitem":
				{
					var configs = HeroSpiritConfigCategory.Instance.GetAll();
					// The set removes duplicates, so an item needed by several non-skill configs
					// is granted only once.
					HashSet<int> ids = new HashSet<int>();
					for (int i = 0; i < configs.Length; i++)
                    {
						var config = (HeroSpiritConfig)configs[i];
						if (!config.IsSkill() && !config.Disable)
						{
							for (int j = 0; j < config.Needs.Length; j++)
							{
								ids.Add(config.Needs[j]);
							}
						}
					}
					// A "num" of 0 or less is raised to 1.
					int num = Math.Max(1, args.QueryInt("num"));
					foreach(int id in ids)
                    {
						player.GiveBonus(id, num, "GM");
                    }
					break;
				}
				case "heropicture":
				{
					// These modules are accepted and return Success without changing any data.
					break;
				}
				case "tohno":
				{
					break;
				}
				case "areagodfalllocal":
				{
					break;
				}
				default:
				{
					// Logs the unsupported module name and returns a CommonError response that
					// includes it.
					Log.Error("Not support data repair of " + args.QueryString("module"));
					return ResponseUtil.CommonError($"未支持{module}");
				}
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Zeroes every collection group level, resets each collect-value bonus, empties skills
		/// data and CollectValue, and clears the collections. Attributes are recomputed only after
		/// all of that.
		/// </summary>
		void ClearCollection(Player player)
        {
			foreach (var id in CollectionGroupConfigCategory.Instance.Keys)
            {
				player.Profile.SetCollectionGroupLevel(id, 0);
            }
			foreach(var id in CollectValueAttrConfigCategory.Instance.Keys)
            {
				player.Profile.ResetCollectAttrBonus(id);
            }
			
			
			player.Profile.CollectionSkillsData = new DData();
			player.Profile.CollectValue = 0;

			player.Collections.Clear();
			player.FixPlayerAttrs();
			player.Role.CultivateData.RefreshCollectAttr();
			player.Role.CultivateData.RefreshCollectValueAttr();
			player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.ArtifactNum);
		}

		/// <summary>
		/// Setting the VIP level to 0 and clearing the adventure activity both happen before the
		/// VIP attributes are refreshed.
		/// </summary>
		void ClearAdventure(Player player)
		{
			player.Role.SetVipLevel(0);
			player.FixPlayerAttrs();
			player.Role.GetActivity(ActivityType.AdventureAct).Clear();
			player.Role.CultivateData.RefreshVIPAttr();
			player.AddExtraMessage(UpdateType.Set, Role.ExtraMessageType.VIPChange);
		}

		void ReCalcPlayerAttrs(Player player)
        {
			player.FixPlayerAttrs();
		}
		
		/// <summary>
		/// The component is unloaded before its ranking and both Redis hashes are removed, and Init
		/// runs only after that, so it starts from empty storage. The player's own ladder info is
		/// then cleared and reloaded.
		/// </summary>
		async ETTask ResetLadder(Player player)
		{
			await LadderComponentSystem.Unload(LadderComponent.Instance);
			await Api.Rank.DropAsync(RankType.Ladder);
			await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.HASH_KEY);
			await Redis.COMMON.RemoveKeyAsync(LadderComponent.Instance.TEAM_HASH_KEY);
			await LadderComponentSystem.Init(LadderComponent.Instance);
			Log.Error((await Redis.COMMON.LoadDDataAsync(LadderComponent.Instance.TEAM_HASH_KEY)).ToString());
			player.Role.LadderInfo.Clear();
			await RoleSystem.LoadLadder(player);
		}

        public override ETTask<DData> ProcessDist(DData args)
        {
			return base.ProcessDist(args);
        }
        /// <summary>
        /// Runs on the zone side for modules forwarded by SendZone; any other module name returns a
        /// CommonError response.
        /// </summary>
        public override async ETTask<DData> ProcessZone(DData args)
		{
			var module = args.QueryString("module");
			switch(module)
            {
				case "zonedan":
					{
						ZoneDanComponentSystem.Reset(SingleComponent<ZoneDanComponent>.Instance);
						break;
                    }
				case "zonecup":
					{
						await ZoneCupComponentSystem.Reset(SingleComponent<ZoneCupComponent>.Instance);
						break;
                    }
				case "zonegod":
					{
						ZoneGodRegionComponentSystem.Reset(SingleComponent<ZoneGodRegionComponent>.Instance); 
						break;
                    }
				case "themeBoss":
				{
					// The theme id is read from the forwarded args, the same "id" the caller
					// supplied to Handle.
					var id = args.QueryInt("id");
					ZoneThemeComponentSystem.Reset(SingleComponent<ZoneThemeComponent>.Instance, id);
					break;
				}
				default:
                    return ResponseUtil.CommonError($"未支持{module}");
            }
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Receives the modules forwarded by SendArea. It resets the area-side
		/// AreaPlayServiceComponent, not the PlayServiceComponent reset in Handle.
		/// </summary>
		public override async ETTask<DData> ProcessArea(PlayServiceConfig service, DData args)
        {
			var module = args.QueryString("module");
			switch (module)
            {
				case "areatrain":
					{
						await PlayServiceSystem.ResetAsync(SingleComponent<AreaPlayServiceComponent>.Instance, AreaTrainConfig.AreaTrainService);
						break;
					}
				case "areagodfall":
					{
						await PlayServiceSystem.ResetAsync(SingleComponent<AreaPlayServiceComponent>.Instance, AreaGodFallConfig.AreaGodFallService);
						break;
					}
				default:
					return ResponseUtil.CommonError($"未支持{module}");
			}
			return ResponseUtil.Success;
		}

		/// <summary>
		/// Forwards the unchanged args to the zone under the "repair_data" command and returns the
		/// zone's response.
		/// </summary>
		ETTask<DData> SendZone(DData args)
		{
			return DebugComponentSystem.SendZone(SingleComponent<DebugComponent>.Instance, "repair_data", args);
		}
	}
}
