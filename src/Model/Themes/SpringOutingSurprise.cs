/*
 * Inherits all behavior from IceSnowSurprise and adds nothing but a forwarding constructor.
 */
namespace ETModel
{
    /// <summary>
    /// 踏青烟火大会惊喜（规则同烟火大会）
    /// </summary>
    public class SpringOutingSurprise : IceSnowSurprise
    {
        public SpringOutingSurprise(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
