/*
 * Question rows per theme and index. The category fetches one question checked against its theme,
 * the highest index, and the candidates for one index.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 情人节答题题库：活动 ThemeId 的第 Index 题从同 Index 的几道题中抽一道，Answer 为正确选项（1..4）
    /// </summary>
    public class ThemeQuestionPoolConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int Index { get; set; }

        public int Answer { get; set; }
    }

    public class ThemeQuestionPoolConfigCategory : ConfigCategory<ThemeQuestionPoolConfigCategory, ThemeQuestionPoolConfig>
    {
        public ThemeQuestionPoolConfig GetConfig(int themeId, int id)
        {
            ThemeQuestionPoolConfig config = this.Get(id);
            // A missing id and a question from another theme both give null.
            return config?.ThemeId == themeId ? config : null;
        }

        /// <summary>
        /// 0 when the theme has no questions.
        /// </summary>
        public int GetMaxIndex(int themeId) => this.Values.Where(c => c.ThemeId == themeId).Select(c => c.Index).DefaultIfEmpty().Max();

        public List<ThemeQuestionPoolConfig> GetPool(int themeId, int index) => this.Values.Where(c => c.ThemeId == themeId && c.Index == index).ToList();
    }
}
