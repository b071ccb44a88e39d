/*
 * Plain Theme subclass whose only member forwards to the base constructor.
 */
namespace ETModel
{
    /// <summary>
    /// 新英雄试炼：ProgValue 为通关到的关卡
    /// </summary>
    public class ThemeHeroPlay : Theme
    {
        public ThemeHeroPlay(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
