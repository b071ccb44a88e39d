namespace ETModel
{
    /// <summary>
    /// 万圣节抽选巫师：ProgValue 为占卜档位，ProgValue3 为抽选次数
    /// </summary>
    public class HalloweenDraw : Theme
    {
        public HalloweenDraw(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
