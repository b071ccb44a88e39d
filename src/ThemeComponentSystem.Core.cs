/*
 * Builds the component's lookup tables from the theme class hierarchy and manages their lifetime.
 * Load records each Theme subclass's constructor taking (ThemeContainer, string, DData) under its
 * type name. It then creates one instance per ThemeModule subclass, keyed by the module's Name,
 * and hands off to LoadHandlers. Clear empties the handlers, the opening list and the task
 * receivers, and can also wipe module data, while Restore awaits each module's RestoreAsync in
 * turn.
 */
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
                    // Subclasses without that exact constructor are skipped, and if two subclasses
                    // share a Name, the one enumerated last wins.
                    self.Constructors[type.Name] = info;
                }
            }
            foreach (Type type in Game.EventSystem.GetSubclass(typeof(ThemeModule)))
            {
                ThemeModule module = (ThemeModule)Activator.CreateInstance(type);
                // A Name already present keeps its existing module, so on reload the old instances
                // and their data stay and the freshly created one is dropped.
                if (!self.Modules.ContainsKey(module.Name))
                {
                    self.Modules.Add(module.Name, module);
                }
            }
            LoadHandlers(self, reload);
        }

        public static T GetModule<T>(this ThemeComponent self, string type) where T : ThemeModule
        {
            // Returns null both when no module is found and when the module found is not a T.
            return self.GetModule(type) as T;
        }

        /// <summary>
        /// 领完第 no 档后，看这一组（行、列、对角）是否都领了，都领了发这一组的奖励档
        /// </summary>
        private static void CheckGroupBonus(Role role, Theme theme, IThemeHandler handler, ValueTuple<int, int, int, int> value, ref int no)
        {
            BonusState state = new BonusState { no = no };
            DoGroupBonus(role, theme, handler, value, ref state);
        }

        /// <summary>
        /// 一键竞猜面板的检查：以已押的竞猜核对
        /// </summary>
        public static string CheckRallyRushEasy(this ThemeComponent self, Role role, RallyRush theme, ChainTimer timer)
        {
            int[] votes = new int[4];
            if (theme != null)
            {
                FragmentArray32 target = new FragmentArray32(votes, 4);
                // Seeds votes with the bets already placed, so for rounds already taken the
                // overload compares the stored bets with themselves.
                RallyRush.Bettings.Get(theme).CopyTo(ref target);
            }
            return self.CheckRallyRushEasy(role, theme, timer, votes);
        }

        private static async ETTask Restore(this ThemeComponent self)
        {
            foreach (ThemeModule module in self.Modules.Values)
            {
                // Modules restore one after another, and an exception in one stops the ones after
                // it.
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
                    // Only module data is cleared; the Modules map keeps its entries, so Load will
                    // not add them again.
                    module.Clear();
                }
            }
        }
    }
}
