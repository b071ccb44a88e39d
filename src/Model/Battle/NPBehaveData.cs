using Newtonsoft.Json.Linq;

namespace ETHotfix
{
    /// <summary>
    /// 一棵行为树的数据：args 为树的附加信息（BehaveInfo），Root 为根节点：{"Sequence":[...]}、{"Selector":[...]} 或 {"节点类名":{字段...}}
    /// </summary>
    public class NPBehaveData
    {
        public string Id;

        public object args;

        public JToken Root;
    }
}
