using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 已载入的行为树数据，按 id 查找
    /// </summary>
    public class BehaviourComponent : SingleComponent<BehaviourComponent>
    {
        private readonly Dictionary<string, NPBehaveData> m_Datas = new Dictionary<string, NPBehaveData>();

        public void Add(NPBehaveData data)
        {
            this.m_Datas[data.Id] = data;
        }

        /// <summary>
        /// 没有载入该树时为 null（logError 时记错误）
        /// </summary>
        public NPBehaveData GetBehaveData(string id, bool logError)
        {
            if (id != null && this.m_Datas.TryGetValue(id, out NPBehaveData data))
            {
                return data;
            }
            if (logError)
            {
                Log.Error($"行为树不存在：{id}");
            }
            return null;
        }
    }
}
