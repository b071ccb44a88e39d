/*
 * Plain value holder whose default has every field 0, meaning no such draw.
 */
namespace ETModel
{
    /// <summary>
    /// 预抽结果：各类保底与特殊橙卡落在这一批的第几抽（从 1 起，0 为没有）
    /// </summary>
    public struct DrawResult
    {
        public int GuardSpecial;
        public int GuardNormal;
        public int OrangeSSS;
        public int OrangeSS;
        public int Dimming;
    }
}
