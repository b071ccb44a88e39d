using System;
using System.Reflection;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 主题组件的装载：活动实体的构造函数、全服数据模块与各活动调度器
    /// </summary>
    public static partial class ThemeComponentSystem
    {
        public static void Load(this ThemeComponent self, bool reload)
        {
            Type[] signature = { typeof(ThemeContainer), typeof(string), typeof(DData) };
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(Theme)))
            {
                ConstructorInfo info = type.GetConstructor(signature);
                if (info != null)
                {
                    self.Constructors[type.Name] = info;
                }
            }
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(ThemeModule)))
            {
                ThemeModule module = (ThemeModule)Activator.CreateInstance(type);
                if (!self.Modules.ContainsKey(module.Name))
                {
                    self.Modules.Add(module.Name, module);
                }
            }
            LoadHandlers(self, reload);
        }

        private static async ETTask Restore(this ThemeComponent self)
        {
            foreach (ThemeModule module in self.Modules.Values)
            {
                await module.RestoreAsync();
            }
        }

        /// <summary>
        /// 清掉调度器、开放列表与任务接收者（modules 时连同模块数据）
        /// </summary>
        public static void Clear(this ThemeComponent self, bool modules)
        {
            self.Handlers.Clear();
            self.Opening.Clear();
            self.TaskReceivers = null;
            if (modules)
            {
                foreach (ThemeModule module in self.Modules.Values)
                {
                    module.Clear();
                }
            }
        }
    }
}
