/*
 * Resolves config names to files under App.ConfigPath and loads a table from a JSON file named
 * after the row type. LoadCategory creates the category, fills it through Load, and returns it.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace ETModel
{
    /// <summary>
    /// 读取 config/ 下的配置文本
    /// </summary>
    public static class ConfigHelper
    {
        public static string GetPath(string name)
        {
            // Names without an extension get .json appended, so "UnitLvConfig" and
            // "UnitLvConfig.json" reach the same file.
            return App.ConfigPath(Path.HasExtension(name) ? name : name + ".json");
        }

        public static bool ExistText(string name)
        {
            return File.Exists(GetPath(name));
        }

        public static string GetText(string name)
        {
            return File.ReadAllText(GetPath(name));
        }

        /// <summary>
        /// 读一张表（JSON 数组，一行一个对象）；没有文件的表为空表
        /// </summary>
        public static TCategory LoadCategory<TCategory, T>() where TCategory : ACategory<T>, new() where T : class, IConfig
        {
            TCategory category = new TCategory();
            string name = typeof(T).Name;
            // Rows are parsed with DData.Settings; a missing file yields an empty list rather than
            // an error.
            List<T> rows = ExistText(name) ? JsonConvert.DeserializeObject<List<T>>(GetText(name), DData.Settings) : new List<T>();
            category.Load(rows);
            return category;
        }
    }
}
