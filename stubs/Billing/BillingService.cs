// Stand-in for the billing (app-store payment) service: no payment can be verified here, so every order answers unpaid.
// Only a test may set Paid, by code among the tests.
namespace ETModel
{
    public static class BillingService
    {
        public static bool Paid { get; set; }

        /// <summary>
        /// 订单 orderId（商品 product）是否已付款
        /// </summary>
        public static bool IsPaid(string orderId, string product)
        {
            return Paid;
        }

        /// <summary>
        /// 告知计费服务订单已经发货
        /// </summary>
        public static void Consume(string orderId)
        {
            Log.Info($"[Billing] consumed {orderId}");
        }
    }
}
