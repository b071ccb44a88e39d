/*
 * Checks equipment growth actions (compose, strengthen, awaken, star-up, refine) against the
 * player's inventory and configs, returning an error key string or null when the action may
 * proceed. These checks read state but change nothing. Strengthen and later awaken levels share
 * CheckMats, which totals experience and gold over the chosen materials. Strengthen and awaken
 * also return that experience total. Decompose turns an item's invested experience back into
 * experience materials.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 装备养成的检查与分解
    /// </summary>
    public static partial class EquipHelper
    {
        /// <summary>
        /// 强化溢出时返还的经验材料，经验由小到大
        /// </summary>
        public static readonly int[] s_Mats = { 1306 };

        /// <summary>
        /// 分解得到的经验材料：投入的经验按最大的材料折算（all 时整叠分解）
        /// </summary>
        public static List<BonusInfo> GetEquipDecompose(EquipEns equip, EquipType type, bool all)
        {
            // Experience is worked out for one item only; with all set, every material amount is
            // multiplied by the stack size.
            int count = all ? equip.Amount : 1;
            // Experience from level and current progress, plus the item's own experience value
            // when it has an EquipExpConfig entry (otherwise 0).
            int exp = EquipLevelConfigCategory.Instance.GetEquipExp(null, type, equip.Level, (Quality)equip.GetQuality(), equip.Exp);
            exp += EquipExpConfigCategory.Instance.Get(equip.ClassId)?.Exp ?? 0;
            List<BonusInfo> list = new List<BonusInfo>();
            // Greedy split from the largest material down to the smallest. Example: exp 2500,
            // material Exp 1000, count 3 gives num 2 and Amount 6; the 500 left over is returned
            // only if a smaller material can absorb it.
            for (int i = s_Mats.Length - 1; i >= 0 && exp > 0; i--)
            {
                int matExp = EquipExpConfigCategory.Instance.Get(s_Mats[i]).Exp;
                int num = exp / matExp;
                if (num > 0)
                {
                    BonusInfo info = BonusInfo.Build(s_Mats[i]);
                    info.Amount = num * count;
                    list.Add(info);
                    exp -= num * matExp;
                }
            }
            // The list is empty when exp is below the smallest material's Exp.
            return list;
        }

        /// <summary>
        /// Each composed item costs three of cfg.Item and cfg.Gold gold, so amount 2 needs 6 items
        /// and 2 × Gold.
        /// </summary>
        public static string CheckEquipCompose(Player player, int equip, int amount)
        {
            EquipComposeConfig cfg = EquipComposeConfigCategory.Instance.Get(equip);
            if (cfg == null || amount <= 0)
            {
                return "Data_Error";
            }
            // A missing equipment stack counts as 0.
            if ((player.GetEquip(cfg.Item)?.Amount ?? 0) < 3 * amount)
            {
                return "NotEnough_Item";
            }
            // Gold cost is widened to long before multiplying, so a large amount cannot overflow
            // int.
            return player.Profile.Gold < (long)cfg.Gold * amount ? "NotEnough_Gold" : null;
        }

        /// <summary>
        /// 强化材料够不够、金币够不够、是否已到精炼等级允许的上限
        /// </summary>
        public static (string msg, long exp) CheckEquipStrength(Player player, Dictionary<int, long> mats, EquipEns equip)
        {
            (string msg, long exp, long gold) = CheckMats(player, mats);
            // Material errors are reported before gold, so a bad material list never reaches the
            // gold check.
            if (msg != null)
            {
                return (msg, 0);
            }
            if (player.Profile.Gold < gold)
            {
                return ("NotEnough_Gold", 0);
            }
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            // The level cap comes from the refine config for the current SLevel; with no config
            // the item counts as capped.
            EquipRefineConfig refine = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel);
            if (refine == null || equip.Level >= refine.MaxLevel)
            {
                return ("Equip_Level_Max", 0);
            }
            // Only the summed experience is handed back; the gold total was used only for the
            // check.
            return (null, exp);
        }

        /// <summary>
        /// 觉醒：第 1 级用同名装备解锁，之后用经验材料
        /// </summary>
        public static (string msg, long exp) CheckEquipAwake(Player player, Dictionary<int, long> mats, EquipEns equip)
        {
            // From awake level 1 on, only the message and the experience from CheckMats are passed
            // on.
            if (equip.Awake > 0)
            {
                (string msg, long exp, long gold) = CheckMats(player, mats);
                return (msg, exp);
            }
            if (mats == null || mats.Count == 0)
            {
                return ("Data_Error", 0);
            }
            // The copy count comes from the level-1 awake config. If that config is missing, need
            // is 0 and any held stack passes.
            int need = EquipAwakeConfigCategory.Instance.Get(1)?.NeedEquip ?? 0;
            foreach (KeyValuePair<int, long> mat in mats)
            {
                ItemEns item = player.GetItemOrEquip(mat.Key);
                // Every key must be this equipment's own class id. The requested quantity
                // (mat.Value) is ignored; only the configured need is compared.
                if (mat.Key != equip.ClassId || item == null || item.Amount < need)
                {
                    return ("NotEnough_Item", 0);
                }
            }
            return (null, 0);
        }

        /// <summary>
        /// Star-up needs configs for both the current star and the next one. The piece cost is read
        /// from the current star's config.
        /// </summary>
        public static string CheckEquipStarUp(Player player, EquipEns equip)
        {
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            EquipStarConfig cfg = EquipStarConfigCategory.Instance.GetConfig(type, equip.Star);
            if (cfg == null || EquipStarConfigCategory.Instance.GetConfig(type, equip.Star + 1) == null)
            {
                return "Equip_Star_Max";
            }
            // Pieces are looked up under the id that ItemHelper derives from the equipment's class
            // id.
            return player.GetItemNum(ItemHelper.GetPieceId(equip.ClassId)) < cfg.Chip ? "NotEnough_Item" : null;
        }

        public static string CheckEquipRefine(Player player, EquipEns equip)
        {
            EquipType type = ItemConfigCategory.Instance.GetEquipType(equip.ClassId);
            EquipRefineConfig cfg = EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel);
            // Refining needs both the current and the next refine level to be configured. All
            // three item costs come from the current level's config.
            if (cfg == null || EquipRefineConfigCategory.Instance.GetConfig(type, equip.SLevel + 1) == null)
            {
                return "Equip_Refine_Max";
            }
            if (player.GetItemNum(cfg.Item1) < cfg.ItemCount1 || player.GetItemNum(cfg.Item2) < cfg.ItemCount2
                || player.GetItemNum(cfg.Item3) < cfg.ItemCount3)
            {
                return "NotEnough_Item";
            }
            return null;
        }

        /// <summary>
        /// 经验材料：都有配置且数量够；返回总经验与总金币
        /// </summary>
        private static (string msg, long exp, long gold) CheckMats(Player player, Dictionary<int, long> mats)
        {
            // Fails on the first bad entry with zero totals, so partial sums never leak out.
            if (mats == null || mats.Count == 0)
            {
                return ("Data_Error", 0, 0);
            }
            long exp = 0;
            long gold = 0;
            foreach (KeyValuePair<int, long> mat in mats)
            {
                EquipExpConfig cfg = EquipExpConfigCategory.Instance.Get(mat.Key);
                if (cfg == null || mat.Value <= 0)
                {
                    return ("Data_Error", 0, 0);
                }
                // Equipment-type materials are counted from the equipment stack and other
                // materials from the item count. A missing stack counts as 0.
                long have = ItemConfigCategory.Instance.GetItemType(mat.Key) == ItemType.Equip
                        ? player.GetEquip(mat.Key)?.Amount ?? 0 : player.GetItemNum(mat.Key);
                if (have < mat.Value)
                {
                    return ("NotEnough_Item", 0, 0);
                }
                // Totals are per unit times quantity. For example, a material with Exp 100 and
                // Gold 20 used 5 times adds 500 experience and 100 gold.
                exp += cfg.Exp * mat.Value;
                gold += cfg.Gold * mat.Value;
            }
            return (null, exp, gold);
        }
    }
}
