using ETModel;

namespace ETHotfix
{
    public static class RoleCastleSystem
    {
        /// <summary>
        /// 增加堡垒经验，够了就升级（见 PlayerExtension.InternalAddExp）
        /// </summary>
        public static void AddExp(this Role self, long value, string logFrom, int magicType = 0)
        {
            if (value <= 0 || self.Player == null)
            {
                return;
            }
            self.Player.InternalAddExp(value);
            Log.Info($"{self.Guid} 堡垒经验 +{value} ({logFrom})，{self.Castle.Level} 级 {self.Castle.Exp}");
        }
    }
}
