/*
 * The kinds of node event in the trial valley, with None as 0.
 */
namespace ETModel
{
    /// <summary>
    /// 试炼山谷的节点事件
    /// </summary>
    public enum TrialEventType
    {
        None = 0,
        Battle = 1,
        Elite = 2,
        Boss = 3,
    }
}
