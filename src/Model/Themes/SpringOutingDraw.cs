/*
 * Reuses IceSnowDraw entirely, adding only a constructor that forwards its three arguments.
 */
namespace ETModel
{
    /// <summary>
    /// 烟火大会抽卡（规则同限时抽卡）
    /// </summary>
    public class SpringOutingDraw : IceSnowDraw
    {
        public SpringOutingDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
