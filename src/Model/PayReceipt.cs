/*
 * Carries one paid order's fields as a plain value type, copied on assignment.
 */
namespace ETModel
{
    /// <summary>
    /// 一笔已付款的充值订单：买的是哪一档（GiftId，0 为升级 VIP），是否经邮件发放，是否隐藏来源标记，是否为模拟支付
    /// </summary>
    public struct PayReceipt
    {
        public string OrderId;

        public int GiftId;

        public bool ShipViaMail;

        public bool HideMagic;

        public bool IsFakePay;
    }
}
