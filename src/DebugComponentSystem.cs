using ETModel;

namespace ETHotfix
{
    public static class DebugComponentSystem
    {
        /// <summary>
        /// 本服不开放 GM（设置 OpenGM 未打开）
        /// </summary>
        public static bool UnAvalibleGM(DebugComponent self)
        {
            return self == null || !App.Options.Settings.OpenGM;
        }
    }
}
