/*
 * Maps a tutorial's client name to the config id used in saves by scanning every TutorialConfig.
 * The first match wins, so duplicate keys resolve to whichever config is enumerated first.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 引导：客户端用名字，存档用配置 id
    /// </summary>
    public class TutorialMgr
    {
        public static readonly TutorialMgr Instance = new TutorialMgr();

        /// <summary>
        /// 引导名字对应的存档键，未配置的为 -1
        /// </summary>
        public int GetTypeKey(string key)
        {
            foreach (TutorialConfig config in TutorialConfigCategory.Instance.Values)
            {
                if (config.Key == key)
                {
                    return config.Id;
                }
            }
            return -1;
        }
    }
}
