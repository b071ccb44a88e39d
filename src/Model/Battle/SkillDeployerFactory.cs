/*
 * Builds skill triggers, selectors and impacts from configured names. Trigger and impact names get
 * a suffix and are resolved by reflection through a locked, shared cache, then created with their
 * parameterless constructors.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 按技能配置中的名字创建触发器（{名}Trigger，默认 Common）、选择器与效果（{名}Impact，如 "Summon" → SummonImpact）
    /// </summary>
    public static class SkillDeployerFactory
    {
        /// <summary>
        /// Keyed by the suffixed name; failed lookups are cached as null, so each missing name is
        /// reflected only once.
        /// </summary>
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        private static Type Find(string name)
        {
            lock (s_Types)
            {
                if (!s_Types.TryGetValue(name, out Type type))
                {
                    // Type.GetType with a namespace-qualified but not assembly-qualified name
                    // finds only types in the calling assembly or the core library.
                    s_Types[name] = type = Type.GetType("ETHotfix." + name);
                }
                return type;
            }
        }

        public static ATrigger CreateTrigger(string name)
        {
            // An empty name or Common skips reflection, and an unknown name logs and falls back as
            // well, so this never returns null.
            if (string.IsNullOrEmpty(name) || name == "Common")
            {
                return new CommonTrigger();
            }
            Type type = Find(name + "Trigger");
            if (type == null)
            {
                Log.Error($"技能触发器不存在：{name}");
                return new CommonTrigger();
            }
            return (ATrigger)Activator.CreateInstance(type);
        }

        public static ASelector CreateSelector(SelectorType type)
        {
            return type == SelectorType.None ? null : new SkillSelector(type);
        }

        /// <summary>
        /// A missing impact yields null, as does CreateSelector for None, so callers must check
        /// both.
        /// </summary>
        public static AImpactEffect CreateImpact(string name)
        {
            Type type = Find(name + "Impact");
            if (type == null)
            {
                Log.Error($"技能效果不存在：{name}");
                return null;
            }
            return (AImpactEffect)Activator.CreateInstance(type);
        }
    }
}
