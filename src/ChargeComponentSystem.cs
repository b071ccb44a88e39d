using ETModel;

namespace ETHotfix
{
    public static class ChargeComponentSystem
    {
        /// <summary>
        /// 发放角色尚未领取的充值返利（钻石），只发一次
        /// </summary>
        public static async ETTask RebateAsync(this ChargeComponent self, Role role)
        {
            int amount = role.SerProfile.ChargeRebate;
            if (amount <= 0)
            {
                return;
            }
            role.SerProfile.ChargeRebate = 0;
            role.GiveBonus(1002, amount, "充值返利", 0, 0);
        }
    }
}
