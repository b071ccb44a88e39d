/*
 * Wish-pool rows extend theme table rows with HasLock; the category only sets RowType so loading
 * deserializes this row class.
 */
namespace ETModel
{
    /// <summary>
    /// 许愿池的愿望档（主题分表的行）：HasLock 的愿望固定，不能选择或取消
    /// </summary>
    public class SpringOutingWishConfig : ThemeConfig
    {
        public bool HasLock { get; set; }
    }

    public class SpringOutingWishConfigCategory : ThemeConfigCategory
    {
        protected override System.Type RowType => typeof(SpringOutingWishConfig);
    }
}
