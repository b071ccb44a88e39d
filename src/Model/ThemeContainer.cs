/*
 * Holds one role's theme entities. Every entry is created through the ThemeComponent singleton,
 * and the helpers return entries typed as Theme.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 角色参加的主题活动：键为主题 id，条目由主题组件按配置的实体类型构造
    /// </summary>
    public class ThemeContainer : DContainer
    {
        protected override DEntity CreateEntry(string index, DData data)
        {
            return SingleComponent<ThemeComponent>.Instance.Construct(this, index, data);
        }

        public new IEnumerable<Theme> Values => base.Values.Cast<Theme>();

        /// <summary>
        /// Looks up the entry under the id's decimal string; an entry that is not a Theme comes
        /// back as null.
        /// </summary>
        public Theme Get(int id) => this.Get(id.ToString()) as Theme;
    }
}
