/*
 * Runs the draw (gacha) flows for a role and a part-synthesis flow for a player. Race draws loop
 * once per draw. SpecialDraw first checks first-time rules that hand out a fixed card, otherwise
 * one roll is matched against cumulative bands from a DrawRacePropConfig, and guard counters in
 * DrawParam can force a top result. Each card or item is granted through GiveBonus, AfterDraw
 * advances one-time race records, and the results are returned as parallel "items" and "num"
 * arrays. Shape draws pick from weighted BoxConfig pools, apply pity counters held in records 25
 * and 1078, and collect one exported reward DData per grant. PartSyntgesis turns copies of one
 * unit into new parts, paying a cost for each part made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix;

public static partial class PlayerExtension
{
	/// <summary>
	/// Rolls for a wish card of the given quality and returns 0 when quality2num is null, lacks
	/// that quality, the roll fails, or no id2quality entry has that quality. For quality 3 the
	/// base chance is 30 plus DrawWishPurpleProp. That bonus grows by 10 on each quality-3 miss and
	/// resets to 0 on each quality-3 hit, even when no matching id is found. Every other quality
	/// uses a flat 75.
	/// </summary>
	private static int DrawWishCard(Role self, DrawType drawType, ExDrawType exDrawType, int times, int index, int quality, Dictionary<int, int> quality2num, Dictionary<int, int> id2quality, RandomX random)
	{
		int id = 0;
		int poolCount;
		if (quality2num == null || !quality2num.TryGetValue(quality, out poolCount))
		{
			return id;
		}
		int chance;
		if (quality == 3)
		{
			chance = 30 + self.DrawInfo.DrawWishPurpleProp;
		}
		else
		{
			chance = 75;
		}

		// The chance is scaled by pool size using integer division. Quality 3 with a bonus of 10
		// and poolCount 2 gives 40*2/4 = 20, so 20 of 100 rolls succeed. Quality 1 with poolCount
		// 8 gives 150, which no roll of 0-99 can miss.
		chance = chance * poolCount / 4;
		if (random.Next(100) < chance)
		{
			// nth is a 0-based index among the entries of this quality. It counts down across only
			// the matching entries.
			int nth = random.Next(poolCount);
			foreach (var item in id2quality)
			{
				// Picks the nth entry of the matching quality in dictionary enumeration order;
				// if no entry matches, id stays 0.
				if (item.Value == quality && --nth < 0)
				{
					id = item.Key;
					break;
				}
			}

			if (quality == 3)
			{
				self.DrawInfo.DrawWishPurpleProp = 0;
			}
		}
		else if (quality == 3)
		{
			self.DrawInfo.DrawWishPurpleProp += 10;
		}

		return id;
	}

	/// <summary>
	/// Applies first-time draw rules in order, and only the first branch whose condition holds
	/// runs. It returns a card id only when a rule picks a fixed card. Otherwise it returns 0 and
	/// may still rewrite exDrawType and quality through ref, which callers use to steer their own
	/// roll.
	/// </summary>
	private static int SpecialDraw(Role self, DrawType drawType, ref ExDrawType exDrawType, ref int quality, int times, int index, RandomX random, UnitRace race = UnitRace.None)
	{
		int id = 0;
		// A first single normal draw, before record 15 is set, is forced to quality 1 with no
		// extra type. No card is chosen here, so the caller still draws at that quality.
		if (drawType == DrawType.Normal && times == 1 && !self.HasRecord(15))
		{
			exDrawType = ExDrawType.None;
			quality = 1;
			self.SetRecord(15);
		}
		else if ((drawType == DrawType.Normal) && quality == 3)
		{
			// Record 507 is keyed by exDrawType, so each extra type gets its own first orange. For
			// SSS, while TotalNormalTimes is below 500, counter 1539 is read and then incremented
			// on every pass. A counter below 1 also grants the fixed card, so after the first pass
			// it no longer does.
			bool firstOrange = !self.HasRecord(507, (int)exDrawType);
			if (!firstOrange && exDrawType == ExDrawType.SSS && self.DrawInfo.TotalNormalTimes < 500)
			{
				firstOrange = self.GetRecord(1539, (int)exDrawType) < 1;
				self.AddRecord(1539, (int)exDrawType, 1);
			}
			if (firstOrange)
			{
				int[] cards;
				switch (exDrawType)
				{
					case ExDrawType.SS:
						cards = CommonConfig.DrawFirstOrangeSS;
						break;
					case ExDrawType.SSS:
						cards = CommonConfig.DrawFirstOrangeSSS;
						break;
					case ExDrawType.Dimming:
						cards = CommonConfig.DrawFirstOrangeDimming;
						break;
					default:
						cards = CommonConfig.DrawFirstOrange;
						break;
				}
				id = random.SelectItem(cards);
				self.SetRecord(507, (int)exDrawType, true);
			}
		}
		else if (drawType == DrawType.Race && self.DrawInfo.TotalRaceTimes + index >= 5 && !self.HasRecord(13))
		{
			exDrawType = ExDrawType.Dimming;
			quality = 3;
			self.SetRecord(13);
			id = random.SelectItem(CommonConfig.RaceDrawFirstCard);
		}
		else if (drawType == DrawType.Race && !self.HasRecord(22) && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
		{
			int guardTimes;
			// The guard threshold is picked from the RaceDrawSecondCount range using a RandomX
			// obtained for the actor's ActorId instead of the shared generator. It is disposed
			// right after its one Select.
			using (RandomX random2 = RandomX.Get(self.ActorId))
			{
				guardTimes = random2.Select(CommonConfig.RaceDrawSecondCount[0], CommonConfig.RaceDrawSecondCount[1]);
			}

			if (self.DrawInfo.GuardDimmingRaceTimes >= guardTimes)
			{
				exDrawType = ExDrawType.Dimming;
				quality = 3;
				self.SetRecord(22);
				id = random.SelectItem(CommonConfig.RaceDrawSecondCard);
			}
		}
		return id;
	}

	/// <summary>
	/// Sets race-draw milestone records when a Dimming-force card is received, however it was
	/// drawn. Only one record changes per call, so successive Dimming cards set 13, then 22, then
	/// 23. The second and third steps need a Dimming race, so other races only ever set 13. A card
	/// id with no unit config is logged and ignored.
	/// </summary>
	private static void AfterDraw(Role self, DrawType drawType, ExDrawType exDrawType, int card, UnitRace race = UnitRace.None)
	{
		var unitCfg = UnitConfigCategory.Instance.Get(card);
		if (unitCfg == null)
		{
			Log.Error($"招募到了错误的卡片：{card}");
			return;
		}
		if (drawType == DrawType.Race)
		{
			if (!self.HasRecord(13) && unitCfg.GetUnitForce() == UnitForce.Dimming)
			{
				self.SetRecord(13);
			}
			else if (!self.HasRecord(22) && unitCfg.GetUnitForce() == UnitForce.Dimming && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
			{
				self.SetRecord(22);
			}
			else if (!self.HasRecord(23) && unitCfg.GetUnitForce() == UnitForce.Dimming && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
			{
				self.SetRecord(23);
			}
		}
	}

	/// <summary>
	/// Draws `times` race results for the given race and returns them in a DData. Demigod and
	/// Darkin use config 2, whose top pool is the Dimming pool. Other races use config 1 with that
	/// race's own pool. param is shared with the caller by ref, so its counters and guard
	/// thresholds persist between calls. Also counts the batch toward the DrawUnit global
	/// attribute.
	/// </summary>
	public static DData TryDrawRace(this Role self, int times, ref DrawParam param, string logFrom, UnitRace race)
	{
		string rid = RadixHelper.UID(IdGenerater.GenerateId());
		DData res = new DData();
		int[] items = new int[times];
		int[] amounts = new int[times];

		var random = RandomX.I;
		var unitPool1 = GetDimmingDrawPool(self.IsSlotUnlock(201));
		var weight1 = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, DrawType.Race);
		DrawRacePropConfig drawPropCfg;
		Dictionary<int, List<int>> unitPool2;
		if (race == UnitRace.Demigod || race == UnitRace.Darkin)
		{
			drawPropCfg = DrawRacePropConfigCategory.Instance.Get(2);
			unitPool2 = unitPool1;
		}
		else
		{
			drawPropCfg = DrawRacePropConfigCategory.Instance.Get(1);
			unitPool2 = GetDrawPool(self.IsSlotUnlock(201), race);
		}

		var dimming_prop = drawPropCfg.DimmingProp;

#region 扭蛋权重分配
		Dictionary<int, int> id2index = null;
		for (int i = 0; i < times; i++)
		{
			// normalTime keeps the count from before this draw. It is logged next to the count
			// that remains after the draw.
			int normalTime = param.NormalTimes++;
			++param.SpecialTimes;
			int cardId = 0;
			int itemId = 0;
			int count = 0;

			int dimming = 0;
			ExDrawType exDrawType = ExDrawType.None;
			cardId = SpecialDraw(self, DrawType.Race, ref exDrawType, ref dimming, times, i + 1, random, race);
			bool ispec = (cardId != 0);
			int ssssProp = drawPropCfg.SSSOrangeHeroProp;
			if (param.NormalTimes < drawPropCfg.DynamicTimes)
			{
				// The chance ramps up linearly until DynamicTimes: with SSSOrangeHeroProp 100,
				// DynamicTimes 50 and NormalTimes 10 it is 100*10/50 = 20.
				ssssProp = drawPropCfg.SSSOrangeHeroProp * param.NormalTimes / Math.Max(1, drawPropCfg.DynamicTimes);
			}

			int totalProp = drawPropCfg.GetTotalProp();
			// One roll serves the whole chain: each branch adds its prop to bound, so the branch
			// order defines the bands. With DimmingProp 5 and ssssProp 10, a roll of 0-4 gives
			// Dimming and 5-14 gives SSSS.
			var orangeVal = random.Next(totalProp);

			var isNormal = false;
			if (cardId == 0)
			{
				// Bands are tested in this order: Dimming, the NormalGuard check, SSSS, SS orange,
				// orange, quality item, orange chip, purple card and purple chip. Each later band
				// adds its prop to bound.
				var bound = drawPropCfg.DimmingProp;

				// Because the Dimming band is tested before the guard, a roll that lands there
				// wins even when the guard is due. Its reset of NormalTimes then restarts the
				// guard count.
				if ((drawPropCfg.DimmingProp != 0 && orangeVal < bound) || exDrawType == ExDrawType.Dimming)
				{
					dimming = 3;
					cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool1[dimming], id2index, weight1, ExDrawType.Dimming, random);
					// Resetting NormalTimes restarts both the ramp of ssssProp and the NormalGuard
					// countdown.
					param.NormalTimes = 0;
				}
				else if (param.NormalGuard > 0 && param.NormalTimes >= param.NormalGuard)
				{
					ispec = ispec ? true : true;
					if (drawPropCfg.Id == 2)
					{
						param.SpecialTimes = 0;
						// Under config 2 the guard gives a Dimming card on a GuardProp success,
						// before record 23 is set, or when the previous guard gave the material.
						// Otherwise it gives the orange Dimming quality item and sets
						// GuardDimmingRaceMat. In that case the next guard is sure to give a card,
						// so card and material alternate at worst.
						if (random.Select(drawPropCfg.GuardProp, -1) == 0 || self.DrawInfo.GuardDimmingRaceMat || !self.HasRecord(23))
						{
							dimming = 3;
							exDrawType = ExDrawType.Dimming;
							cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
							param.NormalTimes = 0;
							self.DrawInfo.GuardDimmingRaceMat = false;
						}
						else
						{
							count = 1;
							itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
							param.NormalTimes = 0;
							self.DrawInfo.GuardDimmingRaceMat = true;
						}
					}
					else
					{
						dimming = 3;
						exDrawType = ExDrawType.SSS;
						cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
						param.NormalTimes = 0;
					}
				}
				else
				{
					bound += ssssProp;
					if (ssssProp != 0 && (orangeVal < bound))
					{
						dimming = 3;
						// Config 2 tags this result SSSS and config 1 tags it SS. Both pick from
						// unitPool2 with the same weights.
						exDrawType = drawPropCfg.Id == 2 ? ExDrawType.SSSS : ExDrawType.SS;
						cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
						param.NormalTimes = 0;
						if (drawPropCfg.Id == 2)
						{
							self.DrawInfo.GuardDimmingRaceMat = false;
							param.SpecialTimes = 0;
						}
					}
					else
					{
						bound += drawPropCfg.SSOrangeHeroProp;
						if (drawPropCfg.SSOrangeHeroProp != 0 && orangeVal < bound)
						{
							dimming = 3;
							cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, ExDrawType.SS, random);
						}
						else
						{
							bound += drawPropCfg.OrangeHeroProp;
							if (drawPropCfg.OrangeHeroProp != 0 && orangeVal < bound)
							{
								dimming = 3;
								cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, ExDrawType.None, random);
							}
							else
							{
								bound += drawPropCfg.QualityItemProp;
								if (drawPropCfg.QualityItemProp != 0 && orangeVal < bound)
								{
									count = 1;
									if (drawPropCfg.Id == 2)
									{
										itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
										param.SpecialTimes = 0;
									}
									else
									{
										itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, Quality.Orange);
									}
								}
								else
								{
									bound += drawPropCfg.OrangeChipProp;
									// Once SpecialGuard is set and SpecialTimes has reached it,
									// this branch gives the orange chip even if the roll lies
									// beyond the band. Only config 2 resets SpecialTimes here.
									if ((drawPropCfg.OrangeChipProp != 0 && orangeVal < bound) || (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard))
									{
										count = drawPropCfg.OrangeChipCount;
										if (drawPropCfg.Id == 2)
										{
											itemId = ItemConfigCategory.Instance.GetRandomDimmingSoulStone(random);
											if (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard)
											{
												ispec = ispec ? true : true;
											}
											param.SpecialTimes = 0;
										}
										else
										{
											itemId = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Orange);
										}
									}
									else
									{
										bound += drawPropCfg.PurpleHeroProp;
										if (drawPropCfg.PurpleHeroProp != 0 && orangeVal < bound)
										{
											dimming = 2;
											// Purple cards are picked with null weights, unlike
											// the orange picks that pass weight1.
											cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, null, ExDrawType.None, random);
										}
										else
										{
											bound += drawPropCfg.PurpleChipProp;
											if (drawPropCfg.PurpleChipProp != 0 && orangeVal <= totalProp)
											{
												count = drawPropCfg.PurpleChipCount;
												itemId = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Purple);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// A card from SpecialDraw restarts NormalTimes and clears SpecialGuard. Because
				// param is passed by ref, that guard stays off for the rest of this batch and for
				// the caller.
				isNormal = true;
				param.NormalTimes = 0;
				param.SpecialGuard = 0;
			}
#endregion

			// For batches, every cardId, including 0, is added to id2index. Later Select calls in
			// the same batch receive it and can see earlier picks.
			if (times > 1)
			{
				if (id2index == null)
				{
					id2index = Pools.GetDict<int, int>();
				}
				id2index.AddValue(cardId);
			}

			// A draw that yields neither a card nor an item leaves items[i] and amounts[i] at 0.
			if (cardId > 0)
			{
				// Cards are always granted as one copy. Items use the count set by the branch that
				// chose them.
				self.GiveBonus(cardId, 1, logFrom);
				items[i] = cardId;
				amounts[i] = 1;
				AfterDraw(self, DrawType.Race, exDrawType, cardId, race);
			}
			else if (itemId > 0)
			{
				self.GiveBonus(itemId, count, logFrom);
				items[i] = itemId;
				amounts[i] = count;

			}
			// The horn and the log run for every draw, including one that granted nothing.
			HornDraw(self.Player, param.HornType, self.Name, 1, cardId, dimming, isNormal);
			TA.LogDraw(self.Player, rid, param.LogCamp, times, null, i + 1, cardId > 0 ? cardId : itemId, ispec, normalTime, param.NormalTimes, param.IsFree);
		}
		Pools.Release(id2index);
		// items[i] and amounts[i] describe draw i in order. A card is stored by card id with
		// amount 1.
		res.Set("items", items);
		res.Set("num", amounts);
		AddGlobalAttrRecord(self.Player, GlobalAttrRequire.DrawUnit, times);
		return res;
	}

	/// <summary>
	/// Follows the same flow and band order as TryDrawRace, with three differences. ssssProp is
	/// always the full SSSOrangeHeroProp, with no ramp by NormalTimes. The config-2 guard ignores
	/// GuardDimmingRaceMat and never writes it. The SSSS branch leaves GuardDimmingRaceMat
	/// untouched.
	/// </summary>
	public static DData TryDrawRaceKR(this Role self, int times, ref DrawParam param, string logFrom, UnitRace race)
	{
		string rid = RadixHelper.UID(IdGenerater.GenerateId());
		DData res = new DData();
		int[] items = new int[times];
		int[] amounts = new int[times];

		var random = RandomX.I;
		var unitPool1 = GetDimmingDrawPool(self.IsSlotUnlock(201));
		var weight1 = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, DrawType.Race);
		DrawRacePropConfig drawPropCfg;
		Dictionary<int, List<int>> unitPool2;
		if (race == UnitRace.Demigod || race == UnitRace.Darkin)
		{
			drawPropCfg = DrawRacePropConfigCategory.Instance.Get(2);
			unitPool2 = unitPool1;
		}
		else
		{
			drawPropCfg = DrawRacePropConfigCategory.Instance.Get(1);
			unitPool2 = GetDrawPool(self.IsSlotUnlock(201), race);
		}

		var dimming_prop = drawPropCfg.DimmingProp;

		#region 扭蛋权重分配
		Dictionary<int, int> id2index = null;
		for (int i = 0; i < times; i++)
		{
			int normalTime = param.NormalTimes++;
			++param.SpecialTimes;
			int cardId = 0;
			int itemId = 0;
			int count = 0;

			int dimming = 0;
			ExDrawType exDrawType = ExDrawType.None;
			cardId = SpecialDraw(self, DrawType.Race, ref exDrawType, ref dimming, times, i + 1, random, race);
			bool ispec = (cardId != 0);
			int ssssProp = drawPropCfg.SSSOrangeHeroProp;

			int totalProp = drawPropCfg.GetTotalProp();
			var orangeVal = random.Next(totalProp);

			var isNormal = false;
			if (cardId == 0)
			{
				var bound = drawPropCfg.DimmingProp;

				if ((drawPropCfg.DimmingProp != 0 && orangeVal < bound) || exDrawType == ExDrawType.Dimming)
				{
					dimming = 3;
					cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool1[dimming], id2index, weight1, ExDrawType.Dimming, random);
					param.NormalTimes = 0;
				}
				else if (param.NormalGuard > 0 && param.NormalTimes >= param.NormalGuard)
				{
					ispec = ispec ? true : true;
					if (drawPropCfg.Id == 2)
					{
						param.SpecialTimes = 0;
						// Without the material flag, the guard gives a card only on a GuardProp
						// success or while record 23 is unset. Otherwise it gives the material
						// every time.
						if (random.Select(drawPropCfg.GuardProp, -1) == 0 || !self.HasRecord(23))
						{
							dimming = 3;
							exDrawType = ExDrawType.Dimming;
							cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
							param.NormalTimes = 0;
						}
						else
						{
							count = 1;
							itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
							param.NormalTimes = 0;
						}
					}
					else
					{
						dimming = 3;
						exDrawType = ExDrawType.SSS;
						cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
						param.NormalTimes = 0;
					}
				}
				else
				{
					bound += ssssProp;
					if (ssssProp != 0 && (orangeVal < bound))
					{
						dimming = 3;
						exDrawType = drawPropCfg.Id == 2 ? ExDrawType.SSSS : ExDrawType.SS;
						cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, exDrawType, random);
						param.NormalTimes = 0;
						if (drawPropCfg.Id == 2)
						{
							param.SpecialTimes = 0;
						}
					}
					else
					{
						bound += drawPropCfg.SSOrangeHeroProp;
						if (drawPropCfg.SSOrangeHeroProp != 0 && orangeVal < bound)
						{
							dimming = 3;
							cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, ExDrawType.SS, random);
						}
						else
						{
							bound += drawPropCfg.OrangeHeroProp;
							if (drawPropCfg.OrangeHeroProp != 0 && orangeVal < bound)
							{
								dimming = 3;
								cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, weight1, ExDrawType.None, random);
							}
							else
							{
								bound += drawPropCfg.QualityItemProp;
								if (drawPropCfg.QualityItemProp != 0 && orangeVal < bound)
								{
									count = 1;
									if (drawPropCfg.Id == 2)
									{
										itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
										param.SpecialTimes = 0;
									}
									else
									{
										itemId = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, Quality.Orange);
									}
								}
								else
								{
									bound += drawPropCfg.OrangeChipProp;
									if ((drawPropCfg.OrangeChipProp != 0 && orangeVal < bound) || (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard))
									{
										count = drawPropCfg.OrangeChipCount;
										if (drawPropCfg.Id == 2)
										{
											itemId = ItemConfigCategory.Instance.GetRandomDimmingSoulStone(random);
											if (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard)
											{
												ispec = ispec ? true : true;
											}
											param.SpecialTimes = 0;
										}
										else
										{
											itemId = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Orange);
										}
									}
									else
									{
										bound += drawPropCfg.PurpleHeroProp;
										if (drawPropCfg.PurpleHeroProp != 0 && orangeVal < bound)
										{
											dimming = 2;
											cardId = SingleComponent<DrawHelper>.Instance.Select(self.Player, unitPool2[dimming], id2index, null, ExDrawType.None, random);
										}
										else
										{
											bound += drawPropCfg.PurpleChipProp;
											if (drawPropCfg.PurpleChipProp != 0 && orangeVal <= totalProp)
											{
												count = drawPropCfg.PurpleChipCount;
												itemId = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Purple);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				isNormal = true;
				param.NormalTimes = 0;
				param.SpecialGuard = 0;
			}
			#endregion

			if (times > 1)
			{
				if (id2index == null)
				{
					id2index = Pools.GetDict<int, int>();
				}
				id2index.AddValue(cardId);
			}

			if (cardId > 0)
			{
				self.GiveBonus(cardId, 1, logFrom);
				items[i] = cardId;
				amounts[i] = 1;
				AfterDraw(self, DrawType.Race, exDrawType, cardId, race);
			}
			else if (itemId > 0)
			{
				self.GiveBonus(itemId, count, logFrom);
				items[i] = itemId;
				amounts[i] = count;

			}
			HornDraw(self.Player, param.HornType, self.Name, 1, cardId, dimming, isNormal);
			TA.LogDraw(self.Player, rid, param.LogCamp, times, null, i + 1, cardId > 0 ? cardId : itemId, ispec, normalTime, param.NormalTimes, param.IsFree);
		}
		Pools.Release(id2index);
		res.Set("items", items);
		res.Set("num", amounts);
		AddGlobalAttrRecord(self.Player, GlobalAttrRequire.DrawUnit, times);
		return res;
	}

	#region 形状扭蛋代码
	/// <summary>
	/// Draws shape rewards and returns one exported DData per grant. Record 25 is the pity count
	/// checked against 40 by TryBonusMinShape. Record 1078 is the lifetime total checked against 50
	/// by TryBonusMin2Shape. Both are read into locals and written back at the end, with 1078
	/// advanced by times rather than by the local total. A tutorial single draw always gives item
	/// 1351 once.
	/// </summary>
	public static List<DData> TryDrawShape(this Role self, int times, bool isTutorial, bool isDiamond, string logFrom)
	{
		bool hornDraw = false;
		int count = self.GetRecord(25);
		var res = new List<DData>();
		BoxGroupConfig pool = BoxConfigCategory.Instance.GetConfig(2500);
		int totalCount = self.GetRecord(1078);
		// A batch draws times-1 from pool 2500 and then one draw from pool 2501. Once a higher
		// reward appears, drawCount becomes times, so the loop fills the whole batch and the 2501 draw
		// is skipped. For times 10 a hit at i 8 still runs i 9.
		if (times > 1)
		{
			// The weights are copied into a pooled dictionary, so zeroing entries during the batch
			// leaves the BoxConfig data untouched.
			var weights = Pools.GetDict<BoxConfig, int>();
			foreach (var item in pool.GetItems())
			{
				weights.Add(item, item.Weight);
			}
			var drawCount = times - 1;
			bool gotHigher = false;
			int purpleCount = 0, orangeCount = 0;
			for (int i = 0; i < drawCount; i++)
			{
				// The lifetime check runs first and bumps totalCount on every iteration. The pity
				// count only advances when that check fails. A lifetime bonus bumps count without
				// resetting it, while a pity bonus resets it to 0.
				if (TryBonusMin2Shape(self, ++totalCount, res, logFrom))
				{
					++count;
					continue;
				}
				if (TryBonusMinShape(self, ++count, res, logFrom))
				{
					count = 0;
					++purpleCount;
					hornDraw = true;
					continue;
				}
				(int itemId, int amount) = GetShapeDrawConfig(weights);
				var quality = ItemConfigCategory.Instance.GetItemQuality(itemId);
				// Only the first higher reward in a batch counts. It adds to record 11 when
				// purple, stretches the loop and zeroes the weights picked by ClearShapeDrawWeight
				// for the rest of the batch.
				if (!gotHigher && CheckHigherShapeReward(itemId, amount))
				{
					if (ItemConfigCategory.Instance.GetItemQuality(itemId) == Quality.Purple)
					{
						self.AddRecord(11, 1);
					}
					gotHigher = true;
					drawCount = times;
					ClearShapeDrawWeight(weights);
				}
				if (ShapeChipConfigCategory.CheckFullShape(amount, quality))
				{
					if (quality == Quality.Purple)
					{
						++purpleCount;
						count = 0;
						// The second full purple shape in a batch zeroes all full-purple entries,
						// and the first full orange zeroes all full-orange ones. Either one resets
						// the pity count.
						if (purpleCount >= 2)
						{
							ClearShapeDrawWeightByQuality(weights, quality);
						}
					}
					else if (quality == Quality.Orange)
					{
						++orangeCount;
						count = 0;
						if (orangeCount >= 1)
						{
							ClearShapeDrawWeightByQuality(weights, quality);
						}

						// The first full orange ever is replaced by a full shape picked from
						// ShapeMinDrawItems2. It sets record 12, the same record that makes
						// TryBonusMin2Shape return false.
						if (!self.HasRecord(12))
						{
							int comm = CommonConfig.ShapeMinDrawItems2[RandomX.I.Next(CommonConfig.ShapeMinDrawItems2.Length)];
							amount = ShapeChipConfigCategory.Instance.Get(3).GetComposeNum();
							itemId = ItemHelper.GetPieceId(comm);
							self.SetRecord(12);
						}
					}
				}
				self.GiveShapeDrawBonus(itemId, amount, res, logFrom);
			}
			Pools.Release(weights);
			if (!gotHigher)
			{
				// The last draw of a batch without a higher reward uses pool 2501, unless the
				// lifetime bonus lands on that slot. Only the pool-2501 path shuffles res.
				if (!TryBonusMin2Shape(self, ++totalCount, res, logFrom))
				{
					(int itemId, int amount) = GetShapeDrawConfig(BoxConfigCategory.Instance.GetConfig(2501));
					self.GiveShapeDrawBonus(itemId, amount, res, logFrom);
					RandomX.I.Disorder(res);
				}
			}
		}
		else if (isTutorial)
		{
			self.GiveShapeDrawBonus(1351, 1, res, logFrom);
			self.AddRecord(11, 1);
		}
		else
		{
			// Short-circuit: when the pity bonus fires, the lifetime check is skipped, so the
			// local totalCount does not advance. If either bonus fires, the pity count restarts at
			// 0.
			if (!TryBonusMinShape(self, ++count, res, logFrom) && !TryBonusMin2Shape(self, ++totalCount, res, logFrom))
			{
				(int itemId, int amount) = GetShapeDrawConfig(pool);
				self.GiveShapeDrawBonus(itemId, amount, res, logFrom);
			}
			else
			{
				count = 0;
			}
		}
		// These writes happen once per call, after every grant, so counters read at the start are
		// consistent for the whole batch.
		self.DrawInfo.ShapeScore += times;
		self.AddRecord(1078, times);
		self.SetRecord(25, count);
		TA.LogShapeDraw(self, times, isDiamond, hornDraw);
		return res;

	}

	/// <summary>
	/// Grants one shape reward, exports everything pending in self.Rewards, announces each exported
	/// entry, and appends that export to rewards. While activity 9 is open and feature card 3 is
	/// still active, a reward of Red quality or higher is re-picked among the chips of the same
	/// quality. The wished shape's chip gets weight 9 and every other chip gets 1. With 5 chips
	/// that is 9 in 13 for the wished one.
	/// </summary>
	private static void GiveShapeDrawBonus(this Role self, int item, int amount, List<DData> rewards, string logFrom)
	{
		int cardId = 0;
		var activity = self.GetActivity(9);
		if (activity != null && activity.IsOpening())
		{
			var feature = FeatureCardConfigCategory.Instance.Get(3);
			if (self.IsInFeatureCard(feature.DeadLine, DateMgr.Game.Now))
			{
				cardId = self.Profile.WishShape;
			}
		}
		var quality = ItemConfigCategory.Instance.GetItemQuality(item);

		if (cardId > 0 && quality.IsGreaterOrEqual(Quality.Red))
		{
			var cfg = ShapesConfigCategory.Instance.Get(cardId);
			var chip = ItemHelper.GetPieceId(cfg.Item);
			var items = ItemConfigCategory.Instance.GetShapeChipList(quality);
			var itemId = RandomX.I.Select(items, (v, w) => v == chip ? 9 : 1);
			self.GiveBonus(itemId, amount, logFrom, 0);
		}
		else
		{
			self.GiveBonus(item, amount, logFrom, 0);
		}

		var bonus = self.Rewards.Export(true);

		foreach (var reward in bonus) //发送公告，跑马灯
		{
			var providedItemId = (reward.Value as DData).QueryInt("ID", 0);
			// Each exported entry is announced with its own ID but with the amount passed in for
			// this call.
			HornShapeDraw(self.Player, providedItemId, amount);
		}
		rewards.Add(bonus);
	}

	/// <summary>
	/// Fires at a pity count of 40 or more. It gives a random shape from the quality-2 list, in the
	/// compose count of chip config 2, so the return of true tells the caller the slot is used.
	/// </summary>
	private static bool TryBonusMinShape(this Role self, int curCount, List<DData> rewards, string logFrom)
	{
		if (curCount > 0 && curCount >= 40)
		{
			var list = ShapesConfigCategory.Instance.GetShapesByQuality(2);
			var amount = ShapeChipConfigCategory.Instance.Get(2).GetComposeNum();
			var item = ItemHelper.GetPieceId(list[RandomX.I.Next(list.Count)]);
			self.GiveShapeDrawBonus(item, amount, rewards, logFrom);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fires only when the lifetime total equals exactly 50, so it can occur at most once per role.
	/// It gives nothing if record 12 is already set.
	/// </summary>
	private static bool TryBonusMin2Shape(this Role self, int totalCount, List<DData> rewards, string logFrom)
	{
		if (totalCount > 0 && totalCount == 50)
		{
			if (self.HasRecord(12))
			{
				return false;
			}
			int comm = CommonConfig.ShapeMinDrawItems2[RandomX.I.Next(CommonConfig.ShapeMinDrawItems2.Length)];
			var amount = ShapeChipConfigCategory.Instance.Get(3).GetComposeNum();
			var item = ItemHelper.GetPieceId(comm);
			self.GiveShapeDrawBonus(item, amount, rewards, logFrom);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Red quality always counts as higher. Any other quality counts only when the amount makes a
	/// full shape for that quality.
	/// </summary>
	private static bool CheckHigherShapeReward(int item, int amount)
	{
		var quality = ItemConfigCategory.Instance.GetItemQuality(item);
		if (quality == Quality.Red)
		{
			return true;
		}
		return ShapeChipConfigCategory.CheckFullShape(amount, quality);
	}

	/// <summary>
	/// Zeroes the weight of every entry whose item type matches the fixed type value or whose
	/// quality is Gold. Those entries stay in the dictionary but can no longer be picked.
	/// </summary>
	private static void ClearShapeDrawWeight(Dictionary<BoxConfig, int> dict)
	{
		foreach (var pair in dict)
		{
			if ((int)ItemConfigCategory.Instance.GetItemType(pair.Key.ClassId) == 268435456
				|| ItemConfigCategory.Instance.GetItemQuality(pair.Key.ClassId) == Quality.Gold)
			{
				dict[pair.Key] = 0;
			}
		}
	}

	/// <summary>
	/// Zeroes only entries whose amount makes a full shape of this quality and whose item has this
	/// quality. Partial-chip entries of the same quality stay drawable.
	/// </summary>
	private static void ClearShapeDrawWeightByQuality(Dictionary<BoxConfig, int> dict, Quality quality)
	{
		foreach (var pair in dict)
		{
			if (ShapeChipConfigCategory.CheckFullShape(pair.Key.Amount, quality)
				&& ItemConfigCategory.Instance.GetItemQuality(pair.Key.ClassId) == quality)
			{
				dict[pair.Key] = 0;
			}
		}
	}

	private static (int, int) GetShapeDrawConfig(BoxGroupConfig cfg)
	{
		// The pooled copy is released right after the pick, so the caller gets only the plain
		// tuple.
		var weights = Pools.GetDict<BoxConfig, int>();
		foreach (var item in cfg.GetItems())
		{
			weights.Add(item, item.Weight);
		}
		var result = GetShapeDrawConfig(weights);
		Pools.Release(weights);
		return result;
	}

	private static (int, int) GetShapeDrawConfig(Dictionary<BoxConfig, int> weights)
	{
		// A null result from Select gives (0, 0) instead of throwing.
		var cfg = RandomX.I.Select(weights);
		if (cfg is null)
		{
			return (0, 0);
		}
		return (cfg.ClassId, cfg.Amount);
	}
	#endregion

	public static void RefreshRecordPowerChip(this Player self, string attrType, GlobalAttrRequire gaRequire)
	{
	}

	/// <summary>
	/// Makes up to num new parts from the unit with id unitIId. Each successful AddPart consumes
	/// NeedPart copies of the source and pays the configured cost once. An AddPart that returns 0
	/// consumes nothing and costs nothing. Teams holding the source unit have the new part placed
	/// in its slot.
	/// </summary>
	public static void PartSyntgesis(this Player self, PartSyntgesisConfig config, int num, long unitIId, TeamEns mainTeam)
	{
		UnitEns unit = GetUnit(self, unitIId);
		if (unit == null)
		{
			return;
		}
		int successCount = 0;
		long newUnitIId = 0;
		for (int i = 0; i < num; i++)
		{
			newUnitIId = AddPart(self, config.UnitId, "组件", config.NewQulaty, 1, 1, 0);
			if (newUnitIId == 0)
			{
				continue;
			}
			successCount++;
			UnitEns newUnit = GetUnit(self, newUnitIId);
			// k only counts NeedPart copies per part. For num 2 and NeedPart 3 it runs 0-2 and
			// then 3-5, taking 6 copies in total.
			for (int k = i * config.NeedPart; k < (i + 1) * config.NeedPart; k++)
			{
				foreach (TeamEns team in self.TeamContainer.Values)
				{
					if (team.HasUnit(unitIId))
					{
						int slot = team.GetSlotByUnitId(unit.UnitId);
						team.UnitUp(slot, newUnit);
					}
				}
				unit.Num -= 1;
				if (unit.Num == 0)
				{
					// The source unit is removed as soon as its count reaches 0.
					RemoveUnit(self, unit.IID, "组件");
				}
			}
			if (config.NeedItemValue > 0)
			{
				switch (config.NeedItem)
				{
					case CostType.Gold:
						UseGold(self, config.NeedItemValue, "组件");
						break;
					case CostType.Diamond:
						UseDiamond(self, config.NeedItemValue, "组件");
						break;
					default:
						CostItem(self, config.NeedItem, config.NeedItemValue, "组件", true);
						break;
				}
			}
		}
		// Logging uses the id from the final attempt. If that last AddPart returned 0, no part log
		// is written.
		if (newUnitIId != 0)
		{
			UnitEns newUnit = GetUnit(self, newUnitIId);
			int partType = 1;
			// Unit types other than Army, Turret and Armor keep part type 1.
			switch (newUnit.Config().UnitType)
			{
				case UnitType.Army:
					partType = 1;
					break;
				case UnitType.Turret:
					partType = 2;
					break;
				case UnitType.Armor:
					partType = 3;
					break;
			}
			TA.LogPart(self.Role, 2, partType, config.UnitId, newUnitIId.ToString(), num);
		}
		// Only parts that were actually created count toward the task record.
		self.Role.AddTaskRecord(1060, successCount);
	}
}
