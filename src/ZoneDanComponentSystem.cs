using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 大区段位（ZoneDanComponent 即 CupMatchComponent）
    /// </summary>
    public static class ZoneDanComponentSystem
    {
        /// <summary>
        /// 段位重开：清空已加入的角色与其段位
        /// </summary>
        public static void Reset(CupMatchComponent self)
        {
            self.Dans.Clear();
        }
    }
}
