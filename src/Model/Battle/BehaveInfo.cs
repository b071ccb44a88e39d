/*
 * Holds a list of extra behaviour-tree ids, which starts empty.
 */
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 行为树附加信息：同时生效的其它行为树
    /// </summary>
    public class BehaveInfo
    {
        public List<string> ExtBehaveIds = new List<string>();
    }
}
