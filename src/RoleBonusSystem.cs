/*
 * Routes each grant to the right store by item type. A class id is resolved first as a seeded box,
 * then as an item config, then as a unit config. OpenBox either grants every entry of a gift box
 * or draws one weighted entry per box, and each entry flows back into GiveBonus, so a nested box
 * with a non-zero seed also opens. Grants not marked silent are recorded in Rewards, which
 * ExportBonus drains for the client. SendBonus mails whatever CheckBonus rejects instead of
 * granting it.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 发奖与开箱：按道具类型放进背包、货币、英雄或装备，并记进 Rewards（magicType 为 1 时不记）
    /// </summary>
    public static class RoleBonusSystem
    {
        /// <summary>
        /// 不记进 Rewards 的发奖（调用方自己展示）
        /// </summary>
        public const int SilentMagic = 1;

        /// <summary>
        /// A non-positive class id or amount is ignored. The reward argument is forwarded as the
        /// magic type, so passing SilentMagic keeps the grant out of Rewards.
        /// </summary>
        public static void GiveBonus(this Role self, int classId, int amount, string logFrom, int reward = 0, long seed = 0)
        {
            if (classId <= 0 || amount <= 0)
            {
                return;
            }
            // Only a non-zero seed opens a box class id here; with seed 0 the id goes through the
            // item lookup below instead.
            if (seed != 0 && BoxConfigCategory.Instance.GetConfig(classId) != null)
            {
                using RandomX random = RandomX.Get(seed);
                self.OpenBox(BoxConfigCategory.Instance.GetConfig(classId), amount, logFrom, reward, random, null, false);
                return;
            }
            ItemConfig config = ItemConfigCategory.Instance.Get(classId);
            if (config != null)
            {
                self.GiveBonus(config.ItemType, classId, amount, logFrom, reward);
            }
            else if (UnitConfigCategory.Instance.Get(classId) != null)
            {
                self.GiveBonus(ItemType.Unit, classId, amount, logFrom, reward);
            }
            else
            {
                // Ids that are neither items nor units are logged and nothing is granted.
                Log.Error($"发放了不存在的道具：{classId} {logFrom}");
            }
        }

        /// <summary>
        /// 按类型发货币
        /// </summary>
        public static void GiveBonus(this Role self, ItemType type, int amount, string logFrom, int magicType = 0)
        {
            // Only gold, diamond and unit experience map to a currency id; any other type, Exp
            // included, is logged and nothing is granted.
            switch (type)
            {
                case ItemType.Gold:
                    self.GiveBonus(type, (int)CurrencyType.Gold, amount, logFrom, magicType);
                    break;
                case ItemType.Diamond:
                    self.GiveBonus(type, (int)CurrencyType.Diamond, amount, logFrom, magicType);
                    break;
                case ItemType.UnitExp:
                    self.GiveBonus(type, (int)CurrencyType.UnitExp, amount, logFrom, magicType);
                    break;
                default:
                    Log.Error($"{type} 不是货币：{logFrom}");
                    break;
            }
        }

        public static void GiveBonus(this Role self, ItemType type, int classId, int amount, string logFrom, int magicType = 0)
        {
            if (amount <= 0)
            {
                return;
            }
            switch (type)
            {
                case ItemType.Gold:
                    self.AddGold(amount, logFrom, magicType);
                    break;
                case ItemType.Diamond:
                    self.AddDiamond(amount, logFrom, magicType);
                    break;
                case ItemType.UnitExp:
                    self.AddUnitExp(amount, logFrom, magicType);
                    break;
                case ItemType.Exp:
                    self.AddExp(amount, logFrom, magicType);
                    break;
                case ItemType.Unit:
                    self.AddUnit(classId, amount, logFrom, magicType, 0, 0);
                    break;
                case ItemType.Equip:
                    // Equipment is added one unlocked piece at a time, and AddBagEquip stacks
                    // repeated class ids into one bag entry.
                    for (int i = 0; i < amount; i++)
                    {
                        self.AddBagEquip(classId, false);
                    }
                    break;
                default:
                    // Any other type goes into the item bag under its class id.
                    self.AddItem(classId, amount, logFrom);
                    break;
            }
            // Rewards records the class id and amount as given, whatever the type.
            if (magicType != SilentMagic)
            {
                self.Rewards.Add(classId, amount);
            }
        }

        public static void GiveBonus(this Role self, IList<BonusInfo> bonusInfos, string logFrom, int magicType = 0)
        {
            // A null list grants nothing.
            if (bonusInfos == null)
            {
                return;
            }
            foreach (BonusInfo info in bonusInfos)
            {
                self.GiveBonus(info.ClassId, info.Amount, logFrom, magicType);
            }
        }

        public static void GiveBonus(this Role self, BonusInfo info, string logFrom, int magicType = 0, long seed = 0)
        {
            if (info != null)
            {
                self.GiveBonus(info.ClassId, info.Amount, logFrom, magicType, seed);
            }
        }

        public static void GiveBonus(this Role self, RewardInfo reward, string logFrom, int magicType = 0)
        {
            self.GiveBonus(reward.ClassId, reward.Amount, logFrom, magicType);
        }

        public static void GiveBonus(this Role self, RewardInfos rewardInfos, string logFrom, int magicType = 0)
        {
            foreach (RewardInfo reward in rewardInfos.Rewards)
            {
                self.GiveBonus(reward, logFrom, magicType);
            }
        }

        /// <summary>
        /// 自动遣散召唤到的英雄：改给能合成它的整份碎片
        /// </summary>
        public static void AutoDimissUnit(this Role self, int unitId, int quality, string logFrom)
        {
            // A unit without a piece id is dropped, with only an error logged.
            int piece = ItemHelper.GetPieceId(unitId);
            if (piece <= 0)
            {
                Log.Error($"英雄没有碎片，无法遣散：{unitId}");
                return;
            }
            // The number of pieces depends only on quality, not on which unit was dismissed.
            self.GiveBonus(piece, SingleComponent<ItemHelper>.Instance.GetUnitPieceNum(quality), logFrom);
        }

        /// <summary>
        /// 直接发放奖励（boxNo 为来源标记）；背包放不下的部分改用邮件（标题 title，正文 overflow）寄出
        /// </summary>
        public static void SendBonus(this Role self, IList<BonusInfo> bonusInfos, string title, string overflow, string logFrom = null, int boxNo = 0)
        {
            List<BonusInfo> mail = new List<BonusInfo>();
            foreach (BonusInfo info in bonusInfos)
            {
                // A non-null result from CheckBonus means the entry can't be granted now, so it's
                // set aside for mail. Everything else is granted at once, with boxNo as the magic
                // type.
                if (self.CheckBonus(info.ClassId, info.Amount) != null)
                {
                    mail.Add(info);
                }
                else
                {
                    self.GiveBonus(info.ClassId, info.Amount, logFrom, boxNo);
                }
            }
            if (mail.Count > 0)
            {
                // All overflow goes out in one mail with every leftover entry attached; no mail is
                // sent when nothing overflowed.
                Mail.Personal.Create(title, overflow).SetAttach(mail.Select(b => b.Export()).ToArray(), logFrom).Post(self.Guid);
            }
        }

        /// <summary>
        /// 只记进 Rewards 给客户端展示（如活动积分），不发放
        /// </summary>
        public static void AddReward(this Role self, int classId, int amount)
        {
            self.Rewards.Add(classId, amount);
        }

        /// <summary>
        /// 取出本次获得的奖励（清空）
        /// </summary>
        public static DData ExportBonus(this Role self)
        {
            return self.Rewards.Export(true);
        }

        /// <summary>
        /// 堡垒经验
        /// </summary>
        public static void AddExp(this Role self, long value, string logFrom, int magicType = 0)
        {
            if (value <= 0)
            {
                return;
            }
            Log.Event("item", $"{self.Guid} exp +{value} {logFrom}");
            self.Player.InternalAddExp(value);
        }

        /// <summary>
        /// 开 amount 个宝箱，items 为开出的道具合计；checkSpace 时背包满即停，返回实际开的个数
        /// </summary>
        public static int UseBox(this Role self, int id, int amount, string logFrom, out Dictionary<int, int> items, int magicType = 0, bool checkSpace = false)
        {
            // items is assigned before the config check, so callers get an empty dictionary when
            // the box doesn't exist.
            items = new Dictionary<int, int>();
            BoxGroupConfig config = BoxConfigCategory.Instance.GetConfig(id);
            if (config == null)
            {
                Log.Error($"宝箱不存在：{id} {logFrom}");
                return 0;
            }
            // Uses the shared generator RandomX.I, not a seeded one as in GiveBonus.
            return self.OpenBox(config, amount, logFrom, magicType, RandomX.I, items, checkSpace);
        }

        /// <summary>
        /// 随机道具：每个从其宝箱表按权重给一项
        /// </summary>
        public static void AddRandomItem(this Role self, int id, int count, string logFrom, int magicType)
        {
            List<BoxConfig> list = BoxConfigCategory.Instance.GetItems(id);
            for (int i = 0; i < count; i++)
            {
                // Draws use the shared generator, and the results aren't tallied into any
                // dictionary.
                self.GiveBoxItem(SelectBoxItem(list, RandomX.I), logFrom, magicType, null);
            }
        }

        private static int OpenBox(this Role self, BoxGroupConfig config, int amount, string logFrom, int magicType, RandomX random, Dictionary<int, int> items, bool checkSpace)
        {
            List<BoxConfig> list = config.GetItems();
            int opened = 0;
            // opened counts finished boxes, and the space check runs before each box, so a box
            // once begun is always completed. Example: amount 5 with the bag full after the third
            // box returns 3.
            for (; opened < amount; opened++)
            {
                if (checkSpace && self.GetUsedSpace() >= RoleItemSystem.BagSpace)
                {
                    break;
                }
                // A gift box grants every entry; any other box type draws a single weighted entry.
                if (config.BoxType == BoxType.Gift)
                {
                    foreach (BoxConfig item in list)
                    {
                        self.GiveBoxItem(item, logFrom, magicType, items);
                    }
                }
                else
                {
                    self.GiveBoxItem(SelectBoxItem(list, random), logFrom, magicType, items);
                }
            }
            return opened;
        }

        private static BoxConfig SelectBoxItem(List<BoxConfig> list, RandomX random)
        {
            // Weights are collected in entry order, so the chosen index maps straight back to
            // list.
            List<int> weights = Pools.GetList<int>();
            foreach (BoxConfig item in list)
            {
                weights.Add(item.Weight);
            }
            int index = random.Select(weights);
            Pools.Release(weights);
            // A negative index means no draw was made and yields null, which GiveBoxItem skips.
            return index < 0 ? null : list[index];
        }

        private static void GiveBoxItem(this Role self, BoxConfig item, string logFrom, int magicType, Dictionary<int, int> items)
        {
            if (item == null)
            {
                return;
            }
            // The entry's own seed is passed on, so an entry that is itself a box with a non-zero
            // seed opens at once.
            self.GiveBonus(item.ClassId, item.Amount, logFrom, magicType, item.Seed);
            // Totals are tallied by class id only when the caller supplied a dictionary.
            items?.AddValue(item.ClassId, item.Amount);
        }
    }
}
