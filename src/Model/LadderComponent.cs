using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 天梯：按名次排列的角色
    /// </summary>
    public class LadderComponent : SingleComponent<LadderComponent>
    {
        public readonly List<string> Ranks = new List<string>();
    }
}
