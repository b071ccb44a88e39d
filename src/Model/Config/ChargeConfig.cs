/*
 * Plain charge product row with a price and a diamond fallback, read by id through the base
 * category with nothing added.
 */
namespace ETModel
{
    /// <summary>
    /// 充值商品：商品名 Product、价格（分）Price、折合钻石 Diamond（无法按礼包发放时改发钻石）
    /// </summary>
    public class ChargeConfig : IConfig
    {
        public int Id { get; set; }

        public string Product { get; set; }

        public int Price { get; set; }

        public int Diamond { get; set; }
    }

    public class ChargeConfigCategory : ConfigCategory<ChargeConfigCategory, ChargeConfig>
    {
    }
}
