using ETModel;

namespace ETHotfix
{
    public static class GiftPackComponentSystem
    {
        /// <summary>
        /// 推送类型为 type、条件值为 value 的礼包（推过的不再推）
        /// </summary>
        public static void TryPush(this GiftPackComponent self, Role role, int type, int value)
        {
            foreach (GiftPackConfig config in GiftPackConfigCategory.Instance.Values)
            {
                if (config.Type != type || config.Value != value || role.GiftPacks.Contains(config.Id.ToString()))
                {
                    continue;
                }
                GiftPackEns pack = (GiftPackEns)role.GiftPacks.New(config.Id.ToString(), new DData());
                pack.ID = config.Id;
                pack.EndTime = DateMgr.Game.Now + config.Duration;
            }
        }

        public static void TryPushPartQuality(this GiftPackComponent self, Role role, int quality)
        {
            self.TryPush(role, GiftPackComponent.PartQuality, quality);
        }
    }
}
