/*
 * Runs hero summoning. Load sorts draw-eligible hero configs into quality pools, both overall and
 * per race, each with a guard variant. PreDraw rolls qualities for a batch and advances the pity
 * counters in DrawParam, and Select then picks a hero from a pool by weight. Load runs on Awake
 * and clears the pools first, so calling it again rebuilds them from current config. The two
 * static methods are separate single-draw rules for the wish and training-camp draws, and they
 * carry their counters through ref parameters or arguments.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 英雄召唤：按品质（与种族）分好的卡池，预抽品质与保底，按权重选英雄
    /// </summary>
    public class DrawHelper : SingleComponent<DrawHelper>
    {
        /// <summary>
        /// 权重表中没有的英雄的权重
        /// </summary>
        public const int DefaultProp = 100;

        /// <summary>
        /// 品质 → 可召唤英雄；Guard 池不含需要队长位的英雄
        /// </summary>
        public readonly Dictionary<int, List<int>> Configs = new Dictionary<int, List<int>>();
        /// <summary>
        /// Same shape as Configs, but holds only units whose UnitType is not Charger.
        /// </summary>
        public readonly Dictionary<int, List<int>> GuardConfigs = new Dictionary<int, List<int>>();

        /// <summary>
        /// 种族 → 品质 → 可召唤英雄
        /// </summary>
        public readonly Dictionary<int, Dictionary<int, List<int>>> RaceConfigs = new Dictionary<int, Dictionary<int, List<int>>>();
        /// <summary>
        /// Per-race counterpart of GuardConfigs; a race appears only once it has at least one such
        /// hero.
        /// </summary>
        public readonly Dictionary<int, Dictionary<int, List<int>>> RaceGuardConfigs = new Dictionary<int, Dictionary<int, List<int>>>();

        /// <summary>
        /// 从英雄表建卡池：英雄、非限定、召唤权重不为 0
        /// </summary>
        public void Load()
        {
            // Clearing first lets Load run again without duplicating IDs in the lists.
            this.Configs.Clear();
            this.GuardConfigs.Clear();
            this.RaceConfigs.Clear();
            this.RaceGuardConfigs.Clear();
            // Heroes in the draw-weight table's exclusion set never enter any pool.
            HashSet<int> exclude = DrawUnitPropConfigCategory.Instance.GetExclude();
            foreach (UnitConfig config in UnitConfigCategory.Instance.Values)
            {
                if (!config.IsHero || config.IsLimitDraw || exclude.Contains(config.Id))
                {
                    continue;
                }
                // Each hero goes into one quality list in every pool it qualifies for.
                int quality = UnitConfigCategory.Instance.GetUnitQuality(config.Id);
                int race = (int)UnitConfigCategory.Instance.GetUnitRace(config.Id);
                AddToPool(this.Configs, quality, config.Id);
                AddToPool(GetRacePool(this.RaceConfigs, race), quality, config.Id);
                if (config.UnitType != UnitType.Charger)
                {
                    AddToPool(this.GuardConfigs, quality, config.Id);
                    AddToPool(GetRacePool(this.RaceGuardConfigs, race), quality, config.Id);
                }
            }
        }

        /// <summary>
        /// Fetches the race's quality map, creating it on first use, so only races seen in config
        /// get an entry.
        /// </summary>
        private static Dictionary<int, List<int>> GetRacePool(Dictionary<int, Dictionary<int, List<int>>> pools, int race)
        {
            if (!pools.TryGetValue(race, out Dictionary<int, List<int>> pool))
            {
                pools[race] = pool = new Dictionary<int, List<int>>();
            }
            return pool;
        }

        /// <summary>
        /// Appends to the quality's list, creating it on first use; order follows UnitConfig
        /// iteration.
        /// </summary>
        private static void AddToPool(Dictionary<int, List<int>> pool, int quality, int id)
        {
            if (!pool.TryGetValue(quality, out List<int> list))
            {
                pool[quality] = list = new List<int>();
            }
            list.Add(id);
        }

        /// <summary>
        /// 预抽一批：cards 填品质（保底的限定卡填英雄 id），exTypes 填橙卡档位；
        /// NormalTimes 到 NormalGuard 必出橙色，SpecialTimes 到 SpecialGuard 必出 SpecialCard，出橙后 NormalTimes 归零
        /// </summary>
        public DrawResult PreDraw(ref DrawParam param, int[] cards, ExDrawType[] exTypes, DrawType drawType, RandomX random)
        {
            DrawResult result = new DrawResult();
            // An unconfigured drawType falls back to the Normal draw config.
            DrawConfig config = DrawConfigCategory.Instance.Get((int)drawType) ?? DrawConfigCategory.Instance.Get((int)DrawType.Normal);
            for (int i = 0; i < cards.Length; i++)
            {
                int index = i + 1;
                // Both counters tick before any check. With NormalGuard 10 and NormalTimes at 9
                // coming in, this card makes it 10 and forces orange.
                param.NormalTimes++;
                param.SpecialTimes++;
                exTypes[i] = ExDrawType.None;
                // The special guard overrides everything else: the slot gets the SpecialCard hero
                // id instead of a quality, both counters reset, and exTypes stays None.
                if (param.SpecialGuard > 0 && param.SpecialCard > 0 && param.SpecialTimes >= param.SpecialGuard)
                {
                    cards[i] = param.SpecialCard;
                    param.SpecialTimes = 0;
                    param.NormalTimes = 0;
                    result.GuardSpecial = index;
                    continue;
                }
                int quality;
                if (param.NormalGuard > 0 && param.NormalTimes >= param.NormalGuard)
                {
                    quality = (int)Quality.Orange;
                    result.GuardNormal = index;
                }
                else
                {
                    int selected = random.Select(config.Props);
                    // A negative selection falls back to Qualities[0]; otherwise Props and
                    // Qualities are read as parallel arrays.
                    quality = selected < 0 ? config.Qualities[0] : config.Qualities[selected];
                }
                // Any orange-or-higher card, guarded or rolled, resets NormalTimes and rolls its
                // bonus tier; SpecialTimes keeps counting.
                if (quality >= (int)Quality.Orange)
                {
                    param.NormalTimes = 0;
                    exTypes[i] = SelectExDrawType(config, random, index, ref result);
                }
                cards[i] = quality;
            }
            // Each result field holds the 1-based index of the last card that hit it in this
            // batch, because later hits overwrite earlier ones.
            return result;
        }

        private static ExDrawType SelectExDrawType(DrawConfig config, RandomX random, int index, ref DrawResult result)
        {
            // One roll is reduced by each band in turn. With SSSProp 100, SSProp 400 and
            // DimmingProp 1500, a roll of 250 leaves 150 after SSS and -250 after SS, so the
            // result is SS.
            int value = random.Next(10000);
            if ((value -= config.SSSProp) < 0)
            {
                result.OrangeSSS = index;
                return ExDrawType.SSS;
            }
            if ((value -= config.SSProp) < 0)
            {
                result.OrangeSS = index;
                return ExDrawType.SS;
            }
            if ((value -= config.DimmingProp) < 0)
            {
                result.Dimming = index;
                return ExDrawType.Dimming;
            }
            return ExDrawType.None;
        }

        /// <summary>
        /// 从卡池按权重选一个符合档位的英雄，没有可选时为 0；
        /// 本批已抽到的英雄权重按次数摊薄，extProps 为额外加的权重，exclude 中的不选
        /// </summary>
        public int Select(Player player, List<int> pool, Dictionary<int, int> drawnCounts, Dictionary<int, int> weights, ExDrawType exDrawType,
            RandomX random, ICollection<int> exclude = null, Dictionary<int, int> extProps = null)
        {
            // A null or empty pool returns 0 before any pooled dictionary is taken.
            if (pool == null || pool.Count == 0)
            {
                return 0;
            }
            // The candidate dictionary is borrowed from Pools and released after selection, so it
            // must not outlive this call.
            Dictionary<int, int> candidates = Pools.GetDict<int, int>();
            foreach (int id in pool)
            {
                if (exclude != null && exclude.Contains(id))
                {
                    continue;
                }
                UnitConfig config = UnitConfigCategory.Instance.Get(id);
                // Units that are missing from config, do not match the requested tier, or are
                // disabled for this player are skipped.
                if (config == null || !config.IsMatchExDrawType(exDrawType) || UnitConfigCategory.Instance.IsUnitDisable(id, player))
                {
                    continue;
                }
                // The weight is the table weight or DefaultProp, plus any extra, divided by one
                // more than the times drawn in this batch. For example, 100 plus 50 extra, with
                // two draws already, gives 150 / 3 = 50.
                int weight = weights != null && weights.TryGetValue(id, out int w) ? w : DefaultProp;
                if (extProps != null && extProps.TryGetValue(id, out int ext))
                {
                    weight += ext;
                }
                if (drawnCounts != null && drawnCounts.TryGetValue(id, out int count))
                {
                    weight /= count + 1;
                }
                // Weights that fall to 0 or below, including through integer division, are left
                // out.
                if (weight > 0)
                {
                    candidates[id] = weight;
                }
            }
            // A null random falls back to the shared RandomX.I.
            int selected = (random ?? RandomX.I).Select(candidates);
            Pools.Release(candidates);
            return selected;
        }
        /// <summary>
        /// 圣光祈愿的一抽：距上次出英雄满 guardTimes 抽必出英雄；连续 10 抽没出十连保底项时从中按权重出一项；
        /// 否则按权重（有门槛的项距上次抽中不足门槛时按比例降低）。drawTimes 为各项距上次抽中的抽数（按奖池下标）
        /// </summary>
        public static WishDrawPropConfig DrawThemeShape(int themeId, int hero, int guardTimes, Dictionary<int, int> drawTimes, List<WishDrawPropConfig> tenGuards,
            ref int heroTimes, ref int totalTimes, ref int tenGuardTimes, out bool isTenGuard, RandomX random)
        {
            // pool[0] is treated as the hero entry: the hero guard returns it directly, and a
            // result with Index 0 resets heroTimes.
            List<WishDrawPropConfig> pool = WishDrawPropConfigCategory.Instance.GetPool(themeId, hero);
            // All three counters count this draw before the checks, so guardTimes 50 forces the
            // hero on the 50th draw since the last hero.
            heroTimes++;
            totalTimes++;
            tenGuardTimes++;
            isTenGuard = false;
            WishDrawPropConfig result;
            if (heroTimes >= guardTimes)
            {
                result = pool[0];
            }
            else if (tenGuardTimes >= 10 && tenGuards.Count > 0)
            {
                // Reached only when the hero guard did not fire and tenGuards has entries.
                result = random.Select(tenGuards, c => c.Weight);
                isTenGuard = true;
            }
            else
            {
                // Copies are taken because ref parameters cannot be captured by a lambda.
                int heroDrawn = heroTimes, total = totalTimes;
                // Entries without a drawTimes record keep their full Weight. A non-hero entry
                // below its Threshold scales down linearly: Weight 300, Threshold 10 and 4 draws
                // since its last hit give 120. The hero entry gets 0 while heroTimes is under
                // HeroThreshold but totalTimes is past it.
                result = random.Select(pool, (p, j) => !drawTimes.TryGetValue(j, out int times) ? p.Weight
                    : p.Index != 0 ? (p.Threshold > 0 && times < p.Threshold ? times * p.Weight / p.Threshold : p.Weight)
                    : (p.HeroThreshold > 0 && heroDrawn < p.HeroThreshold && total > p.HeroThreshold ? 0 : p.Weight));
            }

            // Every tracked entry ages by one, and then the chosen entry, if tracked, drops back
            // to 0.
            foreach (int key in drawTimes.Keys)
            {
                drawTimes[key]++;
            }
            if (drawTimes.ContainsKey(result.Index))
            {
                drawTimes[result.Index] = 0;
            }
            if (result.Index == 0)
            {
                heroTimes = 0;
            }
            // The ten-draw counter is cleared by a hero result or by any result flagged
            // IsTenGuard.
            if (result.Index == 0 || result.IsTenGuard)
            {
                tenGuardTimes = 0;
            }
            return result;
        }

        /// <summary>
        /// 训练营转盘的一抽：距上次大奖 turn 抽达到大奖的保底数 Guard 时必出大奖；已中大奖数 prizeNum 不少于
        /// 按权重在 total 抽中应中的数时，大奖本抽权重为 0。weights 填入本抽各项的权重，返回选中的下标，无可选时为 -1
        /// </summary>
        public static int GetDynamicCastleTrainCampDrawIndex(List<CastleTrainCampDrawConfig> configs, List<int> weights, int totalWeight, int total, int prizeNum, int turn)
        {
            // weights is refilled in step with configs so index i matches configs[i]; an early
            // guard return leaves it only partly filled.
            weights.Clear();
            for (int i = 0; i < configs.Count; i++)
            {
                CastleTrainCampDrawConfig config = configs[i];
                // The first grand prize whose Guard is reached returns at once.
                if (config.IsGrandPrize && config.Guard > 0 && turn >= config.Guard)
                {
                    return i;
                }
                // The grand prize drops to 0 once prizeNum / total reaches Weight / totalWeight;
                // the long casts keep the products from overflowing. With Weight 5, totalWeight
                // 1000, 400 draws and prizeNum 2, the test is 2000 >= 2000, so it is blocked.
                weights.Add(config.IsGrandPrize && (long)prizeNum * totalWeight >= (long)total * config.Weight ? 0 : config.Weight);
            }
            // Picks with the shared RandomX.I.
            return RandomX.I.Select(weights);
        }
    }
}
