/*
 * Loads behaviour-tree JSON files from the config directory when the component awakes, and keeps
 * them in a dictionary by id. The awake system calls Load, which passes each parsed file to Add.
 * GetBehaveData then reads from that dictionary.
 */
using System.Collections.Generic;
using System.IO;
using ETModel;
using Newtonsoft.Json.Linq;

namespace ETHotfix
{
    [ObjectSystem]
    public class BehaviourComponentAwakeSystem : AwakeSystem<BehaviourComponent>
    {
        public override void Awake(BehaviourComponent self)
        {
            self.Load();
        }
    }

    /// <summary>
    /// 已载入的行为树数据，按 id 查找
    /// </summary>
    public class BehaviourComponent : SingleComponent<BehaviourComponent>
    {
        private readonly Dictionary<string, NPBehaveData> m_Datas = new Dictionary<string, NPBehaveData>();

        /// <summary>
        /// 载入 config/Behaviour 下的行为树，一个文件一棵
        /// </summary>
        public void Load()
        {
            string dir = App.ConfigPath("Behaviour");
            // A missing directory leaves the set empty instead of throwing.
            if (!Directory.Exists(dir))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(dir, "*.json"))
            {
                JObject json = JObject.Parse(File.ReadAllText(file));
                // Id falls back to the file name without extension. args falls back to an empty
                // BehaveInfo, and Root keeps the raw JSON token.
                this.Add(new NPBehaveData
                {
                    Id = (string)json["Id"] ?? Path.GetFileNameWithoutExtension(file),
                    args = json["args"]?.ToObject<BehaveInfo>() ?? new BehaveInfo(),
                    Root = json["Root"],
                });
            }
        }

        public void Add(NPBehaveData data)
        {
            // An id that is already present is overwritten, so the later file or call replaces the
            // earlier data.
            this.m_Datas[data.Id] = data;
        }

        /// <summary>
        /// 没有载入该树时为 null（logError 时记错误）
        /// </summary>
        public NPBehaveData GetBehaveData(string id, bool logError)
        {
            // A null id is treated as missing rather than passed to TryGetValue, which throws on a
            // null key.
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
