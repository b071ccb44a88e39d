/*
 * Request handlers for several theme activities, each one reading the role's theme record from the
 * args id and answering with success, an error key or a result DData. Battle-based themes (boss
 * rise, boss relay, hero play) follow a shared pattern. A start call registers a battle with a
 * random seed on the player. A jump call must present that seed. A balance call either reuses the
 * stored battle record (isJump) or asks the battle service for one, checks it against the client's
 * claim, removes the battle and then updates progress and rank. Hero play also leaves its chosen
 * theme, chapter and drop rate in player.Other so its balance can confirm the same fight. The
 * other handlers are one-off claims, exchanges, purchases and selections, each guarded by
 * open-time and state checks.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 主题系统消息处理
	/// </summary>
	public static partial class ThemeComponentSystem
	{		
		public static async ETTask<DData> CMD_BOSS_RISE_BALANCE_GAME(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			// The rank handler supplies the stage, the rank date and the open-time rule; without
			// one the theme cannot be scored.
			var handler = self.GetRankHandler(themeId);
			if (handler == null)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			var theme = role.GetTheme<BossRiseBattle>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			if (!handler.CheckRule())//检查主题系统规则
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			// When isJump is set, the stored battle record is reused. Otherwise the level, the
			// boss and the chosen burden bits are written into args and the battle is queried, and
			// any failed reply is returned to the client as it stands.
			var battleArgs = args.QueryBoolean("isJump") ? role.Player.GetBattleDb(BattleType.BossRise) : null;
			if (battleArgs == null)
			{
				var bossInfo = theme.GetBossRiseBattleData(handler.Stage);
				args.SetInt("level", bossInfo.level);
				args.SetInt("boss", bossInfo.boss);
				args.SetInt("burdensBit", theme.ProgValue3);
				battleArgs = await BattleHelper.QueryBattle(BattleType.BossRise, role.Player, args);
				if (!ErrType.IsSuccess(battleArgs))
				{
					return battleArgs;
				}
			}

			long damage = battleArgs.QueryLong("checkDamage");
			// The battle is removed as soon as the damage has been read, so the same fight cannot
			// be settled a second time.
			role.Player.RemoveBattle(BattleType.BossRise);
			float buffValue = 0;
			// Reads burden configs with ids 1 through Count and adds up the Score of each one
			// whose bit is set in ProgValue3.
			for (int i = 0; i < BossRiseBattleBurdenConfigCategory.Instance.Values.Count; i++)
			{
				var cfg = BossRiseBattleBurdenConfigCategory.Instance.Get(i + 1);
				if (BitsHelper.CheckBit(theme.ProgValue3, cfg.Id))
				{
					buffValue += cfg.Score;
				}
			}

			// Each 200,000 points of boosted damage count as 1 point, truncated. Example:
			// 1,000,000 damage with burdens totalling 0.5 gives 1,500,000 / 200,000 = 7.5, which
			// becomes 7.
			int score = (int)(damage * (1 + buffValue) / 200000f);//每20万伤害为单位段
			// ProgValue and ProgValue2 both keep the highest score, but only a new ProgValue2 high
			// sets isHigh and writes the score into the history rank.
			if (score > theme.ProgValue)
			{
				theme.ProgValue = score;
			}

			bool isHigh = false;
			if (score > theme.ProgValue2)
			{
				isHigh = true;
				theme.ProgValue2 = score;
				await self.TryInsertRankAsync(role, theme, score, handler.RankDate);//更新历史排行榜
			}

			var result = new DData();
			var ens = role.Player.GetBattleTeam(BattleType.BossRise);
			if (ens != null && Define.CheckTeam)
			{
				result.Set("team", ens);
				result.Set("sver", BattleMgr.FVersion);//前端校验打过的怪物校验
			}

			// Every settled fight adds 1 to the role's progress for theme 83, whether or not it
			// set a new high.
			role.AddThemeProg(83, 1);//设置玩家主题系统进度
			result.Set("p1", score);//本次得分
			result.Set("p2", damage);//本次伤害
			result.Set("p3", isHigh);//是否刷新最高得分
			return result;
		}

		/// <summary>
		/// 主题系统-选择组别活动
		/// </summary>
		public static async ETTask<DData> CMD_CHAIN_GROUP_SELECT(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int selectGroup = args.QueryInt("g");

			var theme = role.GetTheme<ThemeChainGift>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			// A selection is only allowed on group-mutex themes, and only for a positive group
			// that has at least one config.
			if (!theme.IsGroupMutex() || selectGroup <= 0 || theme.GetCategory().GetConfigs(selectGroup).Count == 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// The choice is permanent: once SelectGroup is positive, any later request fails.
			if (theme.SelectGroup > 0)//已选择过不允许重复选择
			{
				return ResponseUtil.CommonError("Theme_Gift_GroupSelected");
			}

			theme.SelectGroup = selectGroup;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_HERO_BOOST_SELECT(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int unitId = args.QueryInt("unit");

			var theme = role.GetTheme<ThemeHeroBoostGift>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			var exists = HeroBoostGiftUnitConfigCategory.Instance.Exists(themeId, unitId);
			if (!exists)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// Nothing stops an earlier choice from being replaced; any unit that exists for this
			// theme overwrites it.
			theme.SelectUnit = unitId;
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_REDPACKETRAIN_REWARD(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<RedPacketRain>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			// ProgValue counts claims, and one claim uses it up, so each role can collect the rain
			// only once.
			if (theme.ProgValue >= 1)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			int type = args.QueryInt("t");
			var cfgs = RedPacketRainConfigCategory.Instance.GetConfigs(type);
			if (cfgs == null || cfgs.Count == 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// The claim is counted before any rewards are handed out.
			theme.ProgValue += 1;
			int num = args.QueryInt("n");
			// The client's count is clamped to the range 0 to 8. Example: n = 12 gives 8 packets,
			// and n = -1 gives none.
			if (num > 8)//最大红包数量限制
			{
				num = 8;
			}
			else if (num < 0)
			{
				num = 0;
			}

			int[] result = new int[num];
			for (int i = 0; i < num; i++)
			{
				// For each packet, a config index is drawn by weight for this type; the chosen
				// config id is returned and its first bonus is given.
				var index = RandomX.I.Select(RedPacketRainConfigCategory.Instance.GetWeight(type), -1);
				var cfg = cfgs[index];
				if (cfg != null)
				{
					result[i] = cfg.Id;
					role.GiveBonus(cfg.GetFirstBonus(), "红包雨", 1);
				}
			}

			return new DData("result", result);
		}

		public static async ETTask<DData> CMD_CUSTOMGIFT_SET(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			int configNo = args.QueryInt("no");
			var list = args.QueryIntList("list");
			
			var theme = role.GetTheme<ThemeCustomGift>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			
			var config = theme.GetConfig(configNo);
			if (config == null)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			if (theme.IsSellout(configNo))
			{
				return ResponseUtil.CommonError("Activity_Purchased");
			}

			if (config.Custom.Length == 0)
			{
				return ResponseUtil.CommonError("GiftPack_NotCustom");
			}

			// CheckSetCustom validates the whole list before any of it is applied, so a rejected
			// list changes nothing.
			var res = theme.CheckSetCustom(configNo, list, role.Player);
			if (res != null)
			{
				return ResponseUtil.CommonError(res);
			}

			// The list is read as consecutive pairs, each pair handed to SetCustom.
			for (int i = 0; i < list.Count; i += 2)
			{
				theme.SetCustom(configNo, list[i], list[i + 1]);
			}
			
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_SPRING_EXCHANGE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<SpringExchange>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			
			var config = theme.GetConfig(1);
			if (config == null)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			// Exchange config 1 can be redeemed only once per role; after that, SetBonused blocks
			// it.
			if (theme.IsBonused(config.No))
			{
				return ResponseUtil.CommonError("Activity_Bonused");
			}
			
			var exchangeConfig = theme.GetConfig(1) as SpringExchangeConfig;
			if ((exchangeConfig.CostItems?.Length ?? 0) <= 0)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			bool isChg = true;
			// CostNums[i] is the amount of CostItems[i]. All items are checked before any are
			// taken, so a role short of one item loses nothing.
			for (int i = 0, len = exchangeConfig.CostItems.Length; i < len; i++)
			{
				if (role.GetItemNum(exchangeConfig.CostItems[i]) < exchangeConfig.CostNums[i])
				{
					isChg = false;
					break;
				}
			}

			if (!isChg)
			{
				return ResponseUtil.CommonError("NotEnough_Item");
			}

			for (int i=0,len=exchangeConfig.CostItems.Length; i<len; i++)
			{
				role.CostItem(exchangeConfig.CostItems[i], exchangeConfig.CostNums[i], config.Name);
			}
			
			theme.SetBonused(exchangeConfig.No);
			role.GiveBonus(exchangeConfig.GetBonusInfos(), config.Name);
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_SPRING_EXCHANGE_BUY(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<SpringExchange>(themeId);
			if (theme == null || !theme.IsOpening())
			{
				return ResponseUtil.CommonError("Activity_Over");
			}

			// Buying is closed for the first 12 days after the theme's StartTime.
			if (DateMgr.Game.Now < theme.StartTime + 12L * DateConstant.DAY_SECOND)
			{
				return ResponseUtil.CommonError("Hero_Bonus_Time");
			}
			
			int itemId = args.QueryInt("item");
			if (itemId <= 0)
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			var exchangeConfig = theme.GetConfig(1) as SpringExchangeConfig;
			if ((exchangeConfig.CostItems?.Length ?? 0) <= 0)
			{
				return ResponseUtil.CommonError("Activity_Over");
			}
			
			// Only an item that the exchange itself consumes can be bought, and only while the
			// player holds none of it; each purchase costs 500 diamonds for one unit.
			if (!ListHelper.Contains(exchangeConfig.CostItems, itemId))
			{
				return ResponseUtil.CommonError("Item_NoExist");
			}
			
			if (role.Player.GetItemNum(itemId) > 0)
			{
				return ResponseUtil.CommonError("Activity_Shopout");
			}
			
			if (!role.CheckCost(CurrencyType.Diamond, 500))
			{
				return ResponseUtil.CommonError("NotEnough_Diamond");
			}

			role.UseDiamond(500, theme.GetConfig().Name);
			
			role.GiveBonus(itemId, 1, theme.GetConfig().Name);
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 万圣节活动 领取占卜奖励
		/// </summary>
		public static async ETTask<DData> CMD_HALLOWEEN_DIVINATION(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme(themeId);
			if (theme == null || theme.IsExpired())
			{
				return ResponseUtil.CommonError("Activity_Over");//主题不存在或者已过期
			}
			
			// ProgValue is copied into ProgValue2, and that copy becomes the bonus number checked
			// and paid. The copy is made before CheckBonus, so it stays even when the check fails.
			theme.ProgValue2 = theme.ProgValue;
			int no = theme.ProgValue2;
			// 校验能否领取奖励
			string result = self.CheckBonus(role, themeId, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			// 领取次数+1，发放奖励
			var handler = self.GetHandler(themeId);
			result = handler.DoBonus(role, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			
			role.ExportBonus();	
			return ResponseUtil.Success;
		}
		
		/// <summary>
		/// 万圣节活动 抽选巫师
		/// </summary>
		public static async ETTask<DData> CMD_HALLOWEEN_DRAW(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");		
			var theme = role.GetTheme<HalloweenDraw>(themeId);
			int num = args.QueryInt("num");
			string result = self.CheckHalloweenDraw(role, theme, num);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			// DoDraw runs the draw with the Halloween extra items; if it fails, the draw count and
			// daily record stay unchanged.
			if (!await self.DoDraw(role, theme, num, CommonConfig.HalloweenDrawExtraItems, 0, 1, false))
			{
				return ResponseUtil.CommonError("Data_Error");
			}

			// ProgValue3 keeps the role's running draw total, and daily record 1028 is raised by
			// the same num.
			theme.ProgValue3 += num;
			role.AddDailyRecord(1028, num);
			// The reply carries the rank entries around the role, from this theme's rank since its
			// StartTime, together with the bonuses exported during the draw.
			var res = await Api.Rank.QueryAroundAsync(theme.GetConfig().RankType, theme.ID, role.Guid, 2, 1, theme.StartTime);
			return new DData("list", res, "bonus", role.ExportBonus());
		}
		
		/// <summary>
		/// 万圣节活动 抽选排行
		/// </summary>
		public static async ETTask<DData> CMD_HALLOWEEN_DRAW_RANK(this ThemeComponent self, Role role, DData args)
		{
			// This command always answers with Data_Error.
			return ResponseUtil.CommonError("Data_Error");
		}
		
		/// <summary>
		/// 购买boss挑战次数
		/// </summary>
		public static async ETTask<DData> CMD_THEME_BOSS_RELAY_BUY(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<BossRelayBattle>(themeId);
			int num = args.QueryInt("num");
			string result = self.CheckBossRelayBuy(role, theme, num);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			result = self.CheckJoinTime(theme.ID);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			
			var cfg = ThemeExtension.GetConfig(theme);
			// Every extra challenge costs 200 diamonds, so num = 2 charges 400. BuyTimes records
			// the purchased count.
			var price = num * 200;
			role.UseDiamond(price, cfg.Name);
			theme.BuyTimes += num;
			return ResponseUtil.Success;
		}

		/// <summary>
		/// 检查开始挑战玩家(活动开放)
		/// </summary>
		/// <returns></returns>
		private static string CheckJoinTime(this ThemeComponent self,int themeId)
		{
			// Returns Data_Error when the theme has no rank handler, Activity_OutTime when its
			// rule check fails, and null when challenges are open.
			var handler = self.GetRankHandler(themeId);
			if (handler == null)
			{
				return "Data_Error";
			}

			if (!handler.CheckRule())
			{
				return "Activity_OutTime";
			}
			return null;
		}
		/// <summary>
		/// 开始boss挑战
		/// </summary>
		public static async ETTask<DData> CMD_THEME_BOSS_RELAY_START(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<BossRelayBattle>(themeId);
			string result = self.CheckBossRelayBattle(role, theme);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			result = self.CheckJoinTime(theme.ID);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			long seed = IdGenerater.GenerateId(); //战斗随机种子
			var type = BattleType.BossRelay;
			//战斗队伍
			var list = RoleTeamConfigCategory.Instance.GetConfigsByTheme(theme.ID);
			// Every team the theme uses must hold at least one hero, and this is checked before
			// any battle is registered, so a failure leaves no half-built battle.
			foreach (var config in list)
			{
				var ens = role.GetTeam(config.Id);
				if (ens == null || ens.GetHerosCount() <= 0)
				{
					return ResponseUtil.CommonError("Team_Cant_Empty");
				}
			}

			for (int i = 0; i < list.Count; i++)
			{
				var config = list[i];
				// The first team creates the battle with the seed, and each later team is added to
				// the player's side of that battle.
				if (i == 0)
				{
					role.Player.AddBattle(type, seed, config.TeamType, true);	
				}
				else
				{
					role.Player.AddBattleTeam(type, BattleCamp.Player, config.TeamType, true);	
				}
			}
			// The theme id and the current rank stage are attached to the battle; balance uses the
			// stage to choose the boss.
			role.Player.AddBattleFills(type, new DData("cpt", theme.ID, "lv", self.GetRankHandler(theme.ID).Stage));

			return new DData("seed", seed);
		}

		public static async ETTask<DData> CMD_THEME_BOSS_RELAY_JUMP(this ThemeComponent self, Role role, DData args)
		{
			var type = BattleType.BossRelay;
			int themeId = args.QueryInt("theme");
			
			//4. 挑战期校验
			string result = self.CheckJoinTime(themeId);
			if (result != null)
			{
				return role.Player.CommonError(type,result);
			}

			long seed = args.QueryLong("seed");
			// The seed has to match the one issued by START, so a jump cannot run without a
			// started battle.
			if (seed != role.Player.GetBattleSeed(type))//战斗随机值校验
			{
				return ResponseUtil.CommonError("Battle_NotMatch");
			}

			var response = new DData();
			//6. 跳过战斗
			var needResponse = await BattleHelper.StartJumpBattle(type, role.Player, args, response);
			if (needResponse != null)
			{
				return needResponse;
			}

			return response;
		}
		
		public static async ETTask<DData> CMD_THEME_BOSS_RELAY_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			var player = role.Player;
			var type = BattleType.BossRelay;
			bool isWin =args.QueryBoolean("isWin");
			int themeId = args.QueryInt("theme");
			var theme = role.GetTheme<BossRelayBattle>(themeId);
			string result = self.CheckBossRelayBattle(role, theme);
			if (result != null)
			{
				return player.CommonError(type, result);
			}
			result =self.CheckJoinTime(theme.ID);
			if (result != null)
			{
				return player.CommonError(type, result);
			}
			var handler = self.GetRankHandler(theme.ID);
			// As in boss rise, isJump reuses the stored battle record; otherwise the battle is
			// worked out automatically from the stage's level and boss.
			var battleArgs = args.QueryBoolean("isJump") ? player.GetBattleDb(type) : null;
			if (battleArgs == null)
			{
				var bossInfo = theme.GetBossRiseBattleData(handler.Stage);
				args.SetInt("level", bossInfo.level);
				args.SetInt("boss", bossInfo.boss);
				battleArgs = await BattleHelper.QueryBattleAuto(type, player, args);
				if (battleArgs != null && !ErrType.IsSuccess(battleArgs))
				{
					return player.CommonError(type,battleArgs);//若为战斗进程对象,则需要校验玩家是否可参与
				}
			}

			// The client's isWin must agree with the battle result's iswin, and a missing result
			// is rejected the same way.
			if (battleArgs == null || battleArgs.QueryBoolean("iswin") != isWin)
			{
				//战斗随机值校验
				return player.CommonError(type,"Battle_NotMatch");
			}

			player.RemoveBattle(type);
			// JoinTimes goes up only after the result has been verified. LongProgValue2 keeps the
			// best damage, and only a new best is written to the rank.
			theme.JoinTimes++;
			//6. 新纪录奖励
			long damage = battleArgs.QueryLong("checkDamage");
			if (damage > theme.LongProgValue2)
			{
				theme.LongProgValue2 = damage;
				await self.TryInsertRankAsync(role, theme, damage, handler.RankDate);
			}

			// ProgValue holds the last damage as an int, capped at int.MaxValue. Example:
			// 3,000,000,000 damage is stored as 2,147,483,647.
			theme.ProgValue = damage >= int.MaxValue ? int.MaxValue : (int) damage;
			return ResponseUtil.Success;
		}
		public static async ETTask<DData> CMD_THEME_HERO_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<ThemeHeroPlay>(themeId);
			int no = args.QueryInt("no");
			//1. 参数校验(主题是否存在,关卡配置是否匹配,是否解锁,通行证是否解锁)
			string result = self.CheckHeroBattle(role, theme, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			//2. 获取关卡主题配置&保存随机信息
			int dropConfig = ThemeExtension.GetDropItemProp(theme);
			role.Player.Other.SetInt("ThemeHeroPlay", theme.ID);
			role.Player.Other.SetInt("ThemeHeroChapterConfig", no);
			role.Player.Other.SetInt("ThemeHeroDropConfig", dropConfig);

			//3. 发送战斗信息
			long seed = IdGenerater.GenerateId();//战斗随机种子
			var chapter = theme.GetConfig().GetCategory2<ThemeChapterConfigCategory>().GetConfig(no);
			// Chapters with a PvpId above 0 become PVP battles, which get no cpt/lv fill data.
			if (chapter != null && chapter.PvpId > 0)
			{
				role.Player.AddBattle(BattleType.ThemeHeroPVP, seed, TeamType.TheHero, true);
			}
			else
			{
				role.Player.AddBattle(BattleType.ThemeHero, seed, TeamType.TheHero, true);
				role.Player.AddBattleFills(BattleType.ThemeHero, new DData("cpt", theme.ID, "lv", no));
			}

			return new DData("seed", seed);
		}
		
		/// <summary>
		/// 跳过主题系统 - 英雄战斗
		/// </summary>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_JUMP(this ThemeComponent self, Role role, DData args)
		{
			//0. 通行证解锁判定
			if (!role.IsUnlock(SkipId.Theme_HeroPlay))
			{
				return ResponseUtil.CommonError("Data_Error");//暂未解锁
			}
			
			//1. 参数校验
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<ThemeHeroPlay>(themeId);
			int no = args.QueryInt("no");
			//2. 主题ID,关卡ID校验
			string result = self.CheckHeroBattle(role, theme, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			var type = BattleType.ThemeHero;
			var chapter = theme.GetConfig().GetCategory2<ThemeChapterConfigCategory>().GetConfig(no);
			// The seed is looked up under the same battle type START used, PVP or not, so the type
			// is worked out the same way here.
			if (chapter != null && chapter.PvpId > 0)
			{
				type = BattleType.ThemeHeroPVP;
			}
			var player = role.Player;
			//3. 战斗随机值校验
			long seed = args.QueryLong("seed");
			if (seed != player.GetBattleSeed(type))
			{//非战斗提出的请求校验
				return ResponseUtil.CommonError("Battle_NotMatch");
			}
			var response = new DData();
			//5. 跳过战斗
			var needResponse = await BattleHelper.StartJumpBattle(type, player, args, response);
			if (needResponse != null)
			{
				return needResponse;
			}
			return response;
		}
		/// <summary>
		/// 主题系统 - 英雄战斗平衡处理
		/// </summary>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			bool isWin = args.QueryBoolean("isWin");
			var result = new DData("isWin", isWin);
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<ThemeHeroPlay>(themeId);
			var type = BattleType.ThemeHero;
			// A lost fight skips every check and reward below, but the battle is still removed and
			// bonuses are still exported.
			if (theme == null || theme.IsExpired())
			{
				return role.Player.CommonError(type, "Activity_Over");
			}
			var config = ThemeExtension.GetConfig(theme);
			var chapterCategory = config.GetCategory2<ThemeChapterConfigCategory>();
			int no = args.QueryInt("no");
			var chapter = chapterCategory.GetConfig(no);
			if (chapter != null && chapter.PvpId > 0)
			{
				type = BattleType.ThemeHeroPVP;
			}
			var player = role.Player;
			//1. 关卡ID校验
			if (isWin)
			{
				// A win counts only when both the chapter and the theme match what HERO_BATTLE
				// saved in player.Other.
				if (no != role.Player.Other.QueryInt("ThemeHeroChapterConfig"))
				{
					return player.CommonError(type, "Battle_NotMatch");
				}
				//2. 主题校验
				if (role.Player.Other.QueryInt("ThemeHeroPlay") != theme.ID)
				{
					return player.CommonError(type, "Battle_NotMatch");
				}
				var battleArgs = args.QueryBoolean("isJump") ? player.GetBattleDb(type) : null;
				if (battleArgs == null)
				{
					battleArgs = await BattleHelper.QueryBattleAuto(type, player, args);
					if (battleArgs != null && !ErrType.IsSuccess(battleArgs))
					{
						return player.CommonError(type, battleArgs);//若为战斗进程对象,则需要校验玩家是否可参与
					}
				}
				if (battleArgs == null || battleArgs.QueryBoolean("iswin") != isWin)
				{
					//战斗随机值校验
					return player.CommonError(type, "Battle_NotMatch");
				}
				if (theme != null)
				{
					// ProgValue keeps the highest chapter won, and each win uses one cost item
					// when the theme has one.
					if (theme.ProgValue < no)
					{
						theme.ProgValue = no;
					}
					//5. 挑战消耗物品
					var costItem = config.GetCostItem();
					if (costItem > 0)
					{
						role.CostItem(costItem, 1, config.Name);
					}
				}
				//6. 处理奖励
				var bonuses = chapter.GetBonusInfos();
				// Bonuses are paid from index 1, because the first bonus is the drop handled
				// below.
				for (int i = 1; i < bonuses.Count; i++)
				{
					var info = bonuses[i];
					role.GiveBonus(info.ClassId, info.Amount, config.Name);
				}
				//7. 处理掉落
				int dropConfig = role.Player.Other.QueryInt("ThemeHeroDropConfig");
				RandomX.I.SelectTimes(ThemeExtension.GetDropItemProp(theme), 1);
				// dropConfig is the drop rate saved at battle start; the first bonus drops when
				// Next(100) comes out below it.
				if (RandomX.I.Next(100) < dropConfig)
				{
					//掉落物品为第一个奖励
					var info = chapter.GetFirstBonus();
					role.GiveBonus(info, config.Name, (int)BonusScr.ThemeDrop);
				}

				//8.处理英雄添加
				if (ThemeHeroPrepareConfigCategory.Instance.CheckGroups(theme))
				{
					//下一关卡需要添加的
					var dict = ThemeHeroPrepareConfigCategory.Instance.GetGroups(theme);
					// Units of this chapter that are not in the next chapter are removed, units in
					// both are kept, and the rest of the next chapter's units are added. Example:
					// current {A,B} and next {B,C} remove A, keep B and add C.
					var current = dict[chapter.No];
					var next = chapter.GetNext() == null ? null : dict[chapter.GetNext().No];
					List<int> nextHeroIds = new List<int>();
					if (next != null)
					{
						foreach (var unit in next.Units)
						{
							nextHeroIds.Add(unit);
						}
					}
					//本关需要添加的
					if (current != null)
					{
						//重复的不重新添加，不重复的需要添加
						foreach (var unit in current.Units)
						{
							List<long> uuids = role.Player.GetSpecialUnitList(unit);
							if (uuids != null)
							{
								for (int i = 0; i < uuids.Count; i++)
								{
									if (!nextHeroIds.Contains(unit))
									{
										role.RemoveSpecialUnit(uuids[i], "新英雄活动");		
									}
								}
							}
							nextHeroIds.Remove(unit);
						}
					}

					foreach (var id in nextHeroIds)
					{
						long uuid = 0;
						// New units are created with the next chapter's quality, and units of the
						// ThemeHeroPlay type then take its level.
						role.AddSpecialUnit(ref uuid, id, 1, "新英雄活动", (int)BonusScr.ThemeHeroPlay, 1,next.Quality);
						var unitEns = role.GetUnit(uuid);
						if (unitEns != null && unitEns.Type == (int)BonusScr.ThemeHeroPlay)
						{
							unitEns.Level = next.Level;
						}
					}
				}
			}

			player.RemoveBattle(type);
			result.SetData("bonus", role.ExportBonus());
			return result;
		}
		
		/// <summary>
		/// 主题系统 - 英雄试炼快速战斗
		/// </summary>
		/// <param name="role"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static async ETTask<DData> CMD_THEME_HERO_QUICK_BATTLE(this ThemeComponent self, Role role, DData args)
		{
			//1. 参数校验(主题是否存在,关卡配置是否匹配,是否解锁,通行证是否解锁)
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<ThemeHeroPlay>(themeId);
			int no = args.QueryInt("no");
			int num = args.QueryInt("num");//挑战次数
			// CheckQuickHeroBattle validates num before anything is spent; the cost item and each
			// bonus except the first are multiplied by num.
			string result = self.CheckQuickHeroBattle(role, theme, no, num);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}

			var config = ThemeExtension.GetConfig(theme);//活动配置
			//5. 挑战消耗物品
			var costItem = config.GetCostItem();
			if (costItem > 0)
			{
				role.CostItem(costItem, num, config.Name);
			}
			
			var chapter = config.GetCategory2<ThemeChapterConfigCategory>().GetConfig(no);//章节配置
			//6. 处理奖励
			var bonuses = chapter.GetBonusInfos();
			for (int i = 1; i < bonuses.Count; i++)
			{
				var info = bonuses[i];
				role.GiveBonus(info.ClassId, info.Amount * num, config.Name);
			}
			//7. 处理掉落
			num = RandomX.I.SelectTimes(ThemeExtension.GetDropItemProp(theme), num);//掉率随机
			if (num > 0)
			{
				var info = chapter.GetFirstBonus();
				role.GiveBonus(info.ClassId, info.Amount * num, config.Name, (int)BonusScr.ThemeDrop);
			}
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_THEME_DISPLAY_BALANCE(this ThemeComponent self, Role role, DData args)
		{
			int cond = args.QueryInt("cond"); //指定完成的条件

			//1. 校验指定条件并设置是否完成
			if (cond != role.Player.Other.QueryInt("ThemeDisplayBaseChapterConfig"))
			{
				return ResponseUtil.CommonError("Battle_NotMatch");
			}
			
			int themeId = role.Player.Other.QueryInt("ThemeDisplay");
			if (themeId <= 0)
			{
				return ResponseUtil.CommonError("Battle_NotMatch");
			}
			ThemesConfigCategory.Instance.Get(themeId);
			//2. 设置达成条件完成
			var theme = role.GetTheme<ThemeDisplay>(themeId);
			// The finish flag for a condition is set only once; a condition already finished is
			// left as it is.
			if (theme != null && !ThemeDisplay.FinishFlag.Check(theme, cond))
			{
				ThemeDisplay.FinishFlag.Set(theme, cond, true);
			}
			
			return ResponseUtil.Success;
		}

		public static async ETTask<DData> CMD_THEME_DISPLAY_REWARD(this ThemeComponent self, Role role, DData args)
		{
			int themeId = args.QueryInt("id");
			var theme = role.GetTheme<ThemeDisplay>(themeId);
			int no = args.QueryInt("no");
			string result = self.CheckGetDisplayReward(role, theme, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			var handler = self.GetHandler(theme.ID);
			if (handler == null)
			{
				return ResponseUtil.CommonError("");
			}
			// The claim is passed to the theme's handler once CheckGetDisplayReward has allowed
			// reward no.
			result = handler.DoBonus(role, no);
			if (result != null)
			{
				return ResponseUtil.CommonError(result);
			}
			return ResponseUtil.Success;
		}
	}
}
