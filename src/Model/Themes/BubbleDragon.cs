/*
 * A mini-game theme whose level star configs come from the Halloween bubble level table;
 * everything else comes from ThemeMiniGame.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 万圣节泡泡龙
    /// </summary>
    public class BubbleDragon : ThemeMiniGame
    {
        public BubbleDragon(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        protected override IEnumerable<MiniGameLevelConfig> StarConfigs => HalloweenBubbleLevelConfigCategory.Instance.Values;
    }
}
