/*
 * Holds only a show flag, which is true by default and is overwritten by ShowBar.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 单位血条是否显示
    /// </summary>
    public class BarComponent : Component
    {
        public bool IsShow { get; private set; } = true;

        public void ShowBar(bool show)
        {
            this.IsShow = show;
        }
    }
}
