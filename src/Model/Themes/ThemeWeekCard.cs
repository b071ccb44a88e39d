namespace ETModel
{
    /// <summary>
    /// 周卡：购买 VIP 得到 RefConfig 指定周卡的奖励
    /// </summary>
    public class ThemeWeekCard : Theme, IShopPurchasable
    {
        public ThemeWeekCard(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
