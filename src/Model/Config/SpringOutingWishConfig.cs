namespace ETModel
{
    /// <summary>
    /// 许愿池的愿望档（主题配置行）：HasLock 的愿望固定选中，不能更改
    /// </summary>
    public class SpringOutingWishConfig : ThemeConfig
    {
        public bool HasLock { get; set; }
    }
}
