/*
 * A ThemeAssign theme that adds no behaviour of its own.
 */
namespace ETModel
{
    /// <summary>
    /// 美味展台（产出规则同志向）
    /// </summary>
    public class YummyDisplay : ThemeAssign
    {
        public YummyDisplay(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
