/*
 * Spring exchange theme rows use ThemeConfig as is. The category reports SpringExchangeConfig as
 * its RowType.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// 春节兑换主题表的行：CostItems 与 CostNums 为兑换要交的物品
    /// </summary>
    public class SpringExchangeConfig : ThemeConfig
    {
    }

    public class SpringExchangeConfigCategory : ThemeConfigCategory
    {
        protected override Type RowType => typeof(SpringExchangeConfig);
    }
}
