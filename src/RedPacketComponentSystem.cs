/*
 * Creates red packets whose total and share count come from the config for the packet type, and
 * hands out one share per role per packet. AddPacket stores each packet under a fresh id with an
 * empty grabs record. TryRewardRedPacket reads and changes that same record: it lowers the
 * remaining total, records who grabbed how much, grants the item, and returns the packet together
 * with the role's exported bonus.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 红包：发出（总额按配置分成若干份）与抢红包
    /// </summary>
    public static class RedPacketComponentSystem
    {
        public static string AddPacket(RedPacketComponent self, string guid, string name, int distId, int themeId, int type, int clan, int range, int message)
        {
            RedPacketConfig config = RedPacketConfigCategory.Instance.Get(type);
            string id = IdGenerater.GenerateId().UID();
            self.Packets[id] = new DData("id", id, "sender", guid, "name", name, "dist", distId, "theme", themeId, "type", type, "clan", clan,
                "range", range, "msg", message, "time", DateMgr.Game.Now, "item", config.ItemId, "left", config.Total, "count", config.Count, "grabs", new DData());
            return id;
        }

        /// <summary>
        /// 抢一份红包（only 为只查看不抢）；daily 为这一份计入每日抢红包次数。返回红包详情与抢到的数量
        /// </summary>
        public static async ETTask<DData> TryRewardRedPacket(RedPacketComponent self, Role role, string packetId, bool only, bool daily)
        {
            if (packetId == null || !self.Packets.TryGetValue(packetId, out DData packet))
            {
                return ResponseUtil.CommonError("RedPacket_NotExist");
            }

            DData grabs = packet.QueryData("grabs");
            int num = 0;
            // When only is set nothing changes and num stays 0, but the packet is still returned
            // for display.
            if (!only)
            {
                if (grabs.ContainsKey(role.Guid))
                {
                    return ResponseUtil.CommonError("RedPacket_Rewarded");
                }

                int left = packet.QueryInt("left");
                // Shares still open are the configured count minus the roles already recorded in
                // grabs.
                int count = packet.QueryInt("count") - grabs.Count;
                if (count <= 0 || left <= 0)
                {
                    return ResponseUtil.CommonError("RedPacket_Empty");
                }

                // 最后一份拿走剩余；其余每份在 1 到平均数的两倍之间随机，并给后面每份留至少 1
                num = count == 1 ? left : RandomX.I.Select(1, Math.Max(1, Math.Min(left - count + 1, left * 2 / count - 1)));
                packet.SetInt("left", left - num);
                grabs.Set(role.Guid, new DData("name", role.Name, "num", num));
                role.GiveBonus(packet.QueryInt("item"), num, "抢红包");
                if (daily)
                {
                    role.Daily.RedPacketDailyTimes++;
                }
            }

            DData result = new DData("packet", packet, "num", num);
            // ExportBonus drains the rewards recorded by GiveBonus, so the grabbed item shows up
            // in this response.
            result.Set("bonus", role.ExportBonus());
            return result;
        }
    }
}
