/*
 * Adds nothing to Theme beyond a constructor that forwards its arguments to the base class.
 */
namespace ETModel
{
    /// <summary>
    /// 集结拼图：5×5 格，每格一档奖励，连成行、列、对角再领额外档，全部翻开领最后一档
    /// </summary>
    public class RallyPuzzle : Theme
    {
        public RallyPuzzle(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
