/*
 * A singleton wrapper that exposes the unit attribute list and the quality order from shared
 * config, and forwards quality comparisons.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class CollectionUtil : SingleComponent<CollectionUtil>
    {
        /// <summary>
        /// 可随机的单位元素属性（CommonConfig.UnitAttrs）
        /// </summary>
        public List<int> UnitAttrs => CommonConfig.UnitAttrs;

        /// <summary>
        /// 由低到高的全部品质
        /// </summary>
        public List<int> Qualities => QualityExtension.Order;

        /// <summary>
        /// 品质在次序中的位置；不在次序中的品质为 -1，nearest 时为 0
        /// </summary>
        public int GetQualityNo(int quality, bool nearest = false)
        {
            int no = QualityExtension.GetQualityNo(quality);
            // Example: a quality that is not in the order gives -1, or 0 when nearest is set,
            // which is the first position in the order.
            return no < 0 && nearest ? 0 : no;
        }

        public bool IsQualityGreater(int quality, int other) => quality.IsQualityGreater(other);

        /// <summary>
        /// 暗影种族
        /// </summary>
        public bool IsDimmingRace(UnitRace race) => race == UnitRace.SG || race == UnitRace.DF;
    }
}
