/*
 * Looks up a role's per-activity data, creating it on first access when the activity is
 * configured. Decides whether an activity is open from the server's open day and the role's level.
 * Castle level-ups call RefreshChainGift or RefreshHeroBoost, which stamp the balance time on each
 * activity of that type whose open level falls within the levels just gained.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static class RoleActivitySystem
    {
        /// <summary>
        /// 角色的活动数据（第一次取时建立）；没有配置的活动为 null
        /// </summary>
        public static Activity GetActivity(this Role self, int id)
        {
            Activity activity = self.Activities.Get(id);
            // Data is created only for configured ids, so an unknown id returns null rather than
            // an empty record.
            if (activity == null && ActivityConfigCategory.Instance.Get(id) != null)
            {
                activity = (Activity)self.Activities.New(id.ToString(), new DData());
                activity.ID = id;
            }
            return activity;
        }

        /// <summary>
        /// 角色某类活动（配置中该类型的第一个）的数据；没有该类配置时为 null
        /// </summary>
        public static Activity GetActivity(this Role self, ActivityType type)
        {
            // Takes the first matching config in the category's iteration order.
            ActivityConfig config = ActivityConfigCategory.Instance.Values.FirstOrDefault(c => c.Type == type);
            return config == null ? null : self.GetActivity(config.Id);
        }

        public static T GetActivity<T>(this Role self, ActivityType type) where T : Activity
        {
            return self.GetActivity(type) as T;
        }

        /// <summary>
        /// 今天（开服第几天）活动是否开着
        /// </summary>
        public static bool IsOpening(this Activity self)
        {
            ActivityConfig config = ActivityConfigCategory.Instance.Get(self.ID);
            int day = App.GetOpenDays();
            // A CloseDay of 0 or less means there is no end day, and the close day itself already
            // counts as closed. Example: OpenDay 3 with CloseDay 10 is open on days 3 through 9.
            return config != null && day >= config.OpenDay && (config.CloseDay <= 0 || day < config.CloseDay) && self.Domain.Level >= config.OpenLevel;
        }

        /// <summary>
        /// 堡垒从 beforeLevel 升级后，开始刚达到开放等级的连锁许愿
        /// </summary>
        public static void RefreshChainGift(this Role self, int beforeLevel)
        {
            self.StartLevelActivities(ActivityType.ChainGift, beforeLevel);
        }

        /// <summary>
        /// 堡垒从 beforeLevel 升级后，开始刚达到开放等级的英雄增益
        /// </summary>
        public static void RefreshHeroBoost(this Role self, int beforeLevel)
        {
            self.StartLevelActivities(ActivityType.HeroBoost, beforeLevel);
        }

        private static void StartLevelActivities(this Role self, ActivityType type, int beforeLevel)
        {
            foreach (ActivityConfig config in ActivityConfigCategory.Instance.Values)
            {
                // Selects open levels in the range (beforeLevel, current level]. Rising from 9 to
                // 12 starts activities that open at 10, 11 or 12, but not one that opens at 9.
                if (config.Type == type && config.OpenLevel > beforeLevel && config.OpenLevel <= self.Level)
                {
                    self.GetActivity(config.Id).BalanceTime = DateMgr.Game.Now;
                }
            }
        }
    }
}
