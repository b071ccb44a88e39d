/*
 * A ThemeMiniGame whose star configs are every entry of YummySynthesisLevelConfigCategory, with
 * all other behaviour inherited.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 美味 2048
    /// </summary>
    public class YummySynthesis : ThemeMiniGame
    {
        public YummySynthesis(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        protected override IEnumerable<MiniGameLevelConfig> StarConfigs => YummySynthesisLevelConfigCategory.Instance.Values;
    }
}
