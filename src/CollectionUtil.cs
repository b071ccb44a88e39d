using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CollectionUtil : SingleComponent<CollectionUtil>
    {
        /// <summary>
        /// 可随机的单位元素属性（CommonConfig.UnitAttrs）
        /// </summary>
        public List<int> UnitAttrs => CommonConfig.UnitAttrs;
    }
}
