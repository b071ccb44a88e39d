/*
 * Handles paid orders and rebates for a role. Pay checks the product config and that the billing
 * service reports the order as paid, then hands a receipt to the theme component. The order is
 * reported as consumed here only if the receipt is not marked ShipViaMail after that call.
 * ProcessRebuy mails the product's diamond value instead and reports consumption itself.
 */
using System.Collections.Generic;
using System.Linq;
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
            // The stored rebate is zeroed before the bonus is given, so a repeat call finds 0 and
            // returns.
            role.SerProfile.ChargeRebate = 0;
            role.GiveBonus((int)CurrencyType.Diamond, amount, "充值返利", 0, 0);
        }

        /// <summary>
        /// 充值订单：计费服务核实已付款后交给主题活动发放礼包（chargeId 为 ChargeConfig，giftId 为活动档位，0 为升级 VIP）；
        /// 未付款为 Charge_Unpaid
        /// </summary>
        public static string Pay(this ChargeComponent self, Role role, int chargeId, int themeId, int giftId, string orderId, bool shipViaMail = false)
        {
            ChargeConfig product = ChargeConfigCategory.Instance.Get(chargeId);
            if (product == null)
            {
                return "Data_Error";
            }
            if (!BillingService.IsPaid(orderId, product.Product))
            {
                return "Charge_Unpaid";
            }
            PayReceipt receipt = new PayReceipt { OrderId = orderId, GiftId = giftId, ShipViaMail = shipViaMail };
            // The receipt is passed by ref, so the theme handler can change fields such as
            // ShipViaMail, which decides the step below.
            SingleComponent<ThemeComponent>.Instance.Charge(role, themeId, product, ref receipt, "charge");
            // Orders marked for mail shipping are not reported as consumed by this method.
            if (!receipt.ShipViaMail)
            {
                self.NotifyConsumed(role, receipt);
            }
            return null;
        }

        /// <summary>
        /// 买到的礼包无法发放（活动已结束、已买过等）：改发商品折合的钻石
        /// </summary>
        public static void ProcessRebuy(this ChargeComponent self, Role role, ChargeConfig product, in PayReceipt receipt, string themeName, string logFrom)
        {
            // The diamond amount comes from the product's Diamond config value, not from any gift
            // content.
            self.SendBonus(role, product, receipt, new List<BonusInfo> { BonusInfo.Build((int)CurrencyType.Diamond, product.Diamond) }, themeName, logFrom);
            self.NotifyConsumed(role, receipt);
        }

        /// <summary>
        /// 礼包经邮件发放
        /// </summary>
        public static void SendBonus(this ChargeComponent self, Role role, ChargeConfig product, in PayReceipt receipt, List<BonusInfo> bonusInfos, string themeName, string logFrom)
        {
            Mail.Personal.Create(ActivitiesConfig.GetMailTitle(themeName), ActivitiesConfig.GetMailOverflow(themeName))
                .SetAttach((bonusInfos ?? new List<BonusInfo>()).Select(b => b.Export()).ToArray(), logFrom).Post(role.Guid);
        }

        /// <summary>
        /// 订单已发货，告知计费服务
        /// </summary>
        public static void NotifyConsumed(this ChargeComponent self, Role role, in PayReceipt receipt)
        {
            BillingService.Consume(receipt.OrderId);
        }
    }
}
