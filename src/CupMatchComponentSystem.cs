/*
 * Keeps each role's zone cup dan in Dans, keyed by role Guid, and copies it onto the role's
 * ZoneCup.
 */
using ETModel;

namespace ETHotfix
{
    public static class CupMatchComponentSystem
    {
        /// <summary>
        /// 角色加入区服段位（从 1 段开始），已加入的不变
        /// </summary>
        public static void TryJoinZoneDan(this CupMatchComponent self, Role role)
        {
            // Only unseen roles get dan 1; calling again keeps the current dan.
            if (!self.Dans.ContainsKey(role.Guid))
            {
                self.Dans[role.Guid] = 1;
            }
        }

        /// <summary>
        /// 把区服段位同步到角色上；加入了段位的角色可以报名杯赛
        /// </summary>
        public static void Sync(this CupMatchComponent self, Role role, bool notify)
        {
            // A role that never joined reads dan 0, so CanJoin becomes false.
            self.Dans.TryGetValue(role.Guid, out int dan);
            role.ZoneCup.Dan = dan;
            role.ZoneCup.CanJoin = dan > 0;
            // Pushes only when asked and the role has a Player.
            if (notify && role.Player != null)
            {
                role.Player.AddExtraMessage(ZoneCupMessage, dan);
            }
        }

        /// <summary>
        /// 段位变化的推送
        /// </summary>
        public const int ZoneCupMessage = 103;
    }
}
