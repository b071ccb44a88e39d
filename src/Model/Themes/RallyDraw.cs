/*
 * Adds no members to Theme; its constructor simply forwards the container, index and data.
 */
namespace ETModel
{
    /// <summary>
    /// 集结抽奖：选定心仪图纸（ProgValue3）后抽奖，按选择累计全服排行
    /// </summary>
    public class RallyDraw : Theme
    {
        public RallyDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
