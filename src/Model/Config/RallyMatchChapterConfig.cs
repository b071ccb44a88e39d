/*
 * Rally chapter rows extend ThemeConfig with a Star count. The category exposes a static Instance
 * alongside its RowType.
 */
namespace ETModel
{
    /// <summary>
    /// 集结竞技的关卡：组为轮次，No 为关卡；Star 大于 0 的是免费的星级关（赢得 Star 颗星），其余为付费的擂台挑战
    /// </summary>
    public class RallyMatchChapterConfig : ThemeConfig
    {
        public int Star { get; set; }
    }

    public class RallyMatchChapterConfigCategory : ThemeConfigCategory
    {
        /// <summary>
        /// Every access calls Load with the name taken from nameof(RallyMatchChapterConfig).
        /// </summary>
        public static RallyMatchChapterConfigCategory Instance => Load<RallyMatchChapterConfigCategory>(nameof(RallyMatchChapterConfig));

        protected override System.Type RowType => typeof(RallyMatchChapterConfig);
    }
}
