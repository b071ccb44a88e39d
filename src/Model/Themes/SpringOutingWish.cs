/*
 * Inherits the wish-selection flags, lock check and pick limits from IceSnowWish unchanged.
 */
namespace ETModel
{
    /// <summary>
    /// 许愿池：选愿望的规则同冰雪祝愿
    /// </summary>
    public class SpringOutingWish : IceSnowWish
    {
        public SpringOutingWish(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
