/*
 * A singleton registry shared by the theme code: handlers keyed by integer theme id, the open
 * subset in the same shape, global modules keyed by string, entity constructors keyed by class
 * name, and one multicast task-progress callback.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ETModel
{
    /// <summary>
    /// 主题活动：每个配置的活动一个调度器（Handlers），开放中的在 Opening；
    /// 全服活动数据在模块（Modules）里；Constructors 按类名构造角色的活动实体
    /// </summary>
    public class ThemeComponent : SingleComponent<ThemeComponent>
    {
        public Dictionary<string, ThemeModule> Modules { get; } = new Dictionary<string, ThemeModule>();

        public Dictionary<int, IThemeHandler> Handlers { get; } = new Dictionary<int, IThemeHandler>();

        public Dictionary<int, IThemeHandler> Opening { get; } = new Dictionary<int, IThemeHandler>();

        public Dictionary<string, ConstructorInfo> Constructors { get; } = new Dictionary<string, ConstructorInfo>();

        /// <summary>
        /// 活动任务进度的接收者：(角色, 任务类型, 进度, 参数)
        /// </summary>
        public Action<Role, int, int, int> TaskReceivers;
    }
}
