/*
 * Pushes gift packs to a role when an event of a given type reaches a value: each gift pack config
 * matching both the type and the value is added to the role's packs with an end time.
 */
using ETModel;

namespace ETHotfix
{
    public static class GiftPackComponentSystem
    {
        /// <summary>
        /// type 类事件达到 value：推出对应的礼包（每个礼包每个角色只推一次）
        /// </summary>
        public static void TryPush(this GiftPackComponent self, Role role, int type, int value)
        {
            foreach (GiftPackConfig config in GiftPackConfigCategory.Instance.Values)
            {
                // Skipping packs the role already holds is what makes each pack push only once,
                // even if the value is reached again.
                if (config.Type != type || config.Value != value || role.GiftPacks.Contains(config.Id.ToString()))
                {
                    continue;
                }
                GiftPackEns pack = role.GiftPacks.New(config.Id.ToString(), new DData()) as GiftPackEns;
                // The pack ends Duration after the current game time.
                pack.EndTime = DateMgr.Game.Now + config.Duration;
            }
        }

        public static void TryPushPartQuality(this GiftPackComponent self, Role role, int quality)
        {
            self.TryPush(role, GiftPackComponent.PartQuality, quality);
        }
    }
}
