using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 全局条件：按角色的 GlobalAttr 记录计算条件达成的倍数
    /// </summary>
    public static class GlobalAttrHelperSystem
    {
        /// <summary>
        /// 记录值每满 require 一倍，limit 大于 0 时不超过 limit
        /// </summary>
        public static int GetMultiply(this GlobalAttrHelper self, Role role, GlobalAttrRequire attrRequire, int require, int limit)
        {
            if (attrRequire == GlobalAttrRequire.None || require <= 0)
            {
                return 0;
            }
            int times = role.GetRecord((int)TimelessType.GlobalAttr, (int)attrRequire) / require;
            return limit > 0 && times > limit ? limit : times;
        }
    }
}
