/*
 * Extension methods for trial, trial tower and maze state. CheckFirstExecution creates a battle
 * node on the first visit and picks its enemy through GetRandomRobote. GetRandomRobote reuses a
 * node's stored ConfigId when it resolves, and otherwise draws with the random the domain returns
 * for that node id. The refresh methods wipe run state by importing an empty DData.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class TrialInfoSystem
    {
        /// <summary>
        /// 第一次进入节点时建立它：选定敌人，各槽位满血、技能与圣物未用
        /// </summary>
        public static TrialNodeEns CheckFirstExecution(this TrialInfo self, Player player, int nodeId, int type)
        {
            TrialNodeContainer nodes = player.TrialNodeContainer;
            TrialBattleNodeEns node = nodes.Get(nodeId);
            // An existing node is returned unchanged, so re-entering keeps its HP, cooldowns and
            // enemy.
            if (node != null)
            {
                return node;
            }
            node = (TrialBattleNodeEns)nodes.New(nodeId.ToString(), new DData());
            node.ActorId = IdGenerater.GenerateId();
            // 0 is stored when no robot config exists for the event type.
            node.ConfigId = self.GetRandomRobote(nodeId, (TrialEventType)type)?.QueryInt("ConfigId") ?? 0;
            // Every array is sized by the trial slot count; with 3 slots, HpP becomes [100, 100,
            // 100] and CdP [-1, -1, -1].
            int slots = GlobalConstant.AllTrialSlot.Length;
            node.HpP = Fill(slots, 100);
            node.CdP = Fill(slots, -1);
            node.HolyP = Fill(slots, -1);
            return node;
        }

        private static int[] Fill(int length, int value)
        {
            int[] values = new int[length];
            System.Array.Fill(values, value);
            return values;
        }

        /// <summary>
        /// 节点的敌人队伍：已选定的，或按角色与节点稳定地从该事件类型的配置中选一个
        /// </summary>
        public static DData GetRandomRobote(this TrialInfo self, int nodeId, TrialEventType eventType)
        {
            TrialRobotConfig config = TrialRobotConfigCategory.Instance.Get(self.Domain.TrialNodeContainer.Get(nodeId)?.ConfigId ?? 0);
            if (config == null)
            {
                List<TrialRobotConfig> configs = TrialRobotConfigCategory.Instance.GetConfigs((int)eventType);
                if (configs.Count == 0)
                {
                    return null;
                }
                using RandomX random = self.Domain.GetRandom(nodeId);
                config = random.SelectItem(configs);
            }
            List<DData> slotInfos = new List<DData>();
            // A null SlotInfos is treated as empty, and the returned list is a new list built from
            // CopyData of each slot rather than the config's own list object.
            foreach (DData slot in config.SlotInfos ?? new List<DData>())
            {
                slotInfos.Add(slot.CopyData());
            }
            return new DData("SlotInfos", slotInfos, "Shape", config.Shape, "TeamType", (int)TeamType.Trial, "ConfigId", config.Id, "Icon", config.Icon);
        }

        /// <summary>
        /// 招募了该单位的节点
        /// </summary>
        public static TrialNodeEns GetPubNodeEns(this TrialNodeContainer self, long unitIID)
        {
            // Returns the first node whose PubUnit matches, or null if none does.
            foreach (TrialBattleNodeEns node in self.Values)
            {
                if (node.PubUnit == unitIID)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 重新开始试炼：清空本轮的英雄状态、装备、遗物与节点
        /// </summary>
        public static void RefreshData(this TrialInfo self, Player player)
        {
            // The empty import is marked dirty so the wipe is persisted, then the node container
            // is cleared.
            self.Import(new DData());
            self.SetDirty();
            player.TrialNodeContainer.Clear();
        }

        /// <summary>
        /// 试炼塔跨天：今天的挑战次数从 0 开始
        /// </summary>
        public static void OnDaily(this TrialTowerInfo self)
        {
            self.DailyTimes = 0;
            // Today's day start is stored alongside the zeroed count.
            self.DailyTime = DateMgr.Game.GetDayStartTime();
        }

        /// <summary>
        /// 重新开始迷宫：清空本轮的遗物、装备与单位状态
        /// </summary>
        public static async ETTask RefreshData(this MazeInfo self, Player player)
        {
            // Unlike the trial refresh, this one clears no node container.
            self.Import(new DData());
            self.SetDirty();
        }
    }
}
