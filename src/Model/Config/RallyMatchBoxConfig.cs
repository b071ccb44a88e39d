/*
 * Rally star box rows extend ThemeConfig with a star threshold. The category reports
 * RallyMatchBoxConfig as its RowType.
 */
namespace ETModel
{
    /// <summary>
    /// 集结竞技的星级宝箱：组为轮次，该轮星数达到 Star 可领
    /// </summary>
    public class RallyMatchBoxConfig : ThemeConfig
    {
        public int Star { get; set; }
    }

    public class RallyMatchBoxConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(RallyMatchBoxConfig);
    }
}
