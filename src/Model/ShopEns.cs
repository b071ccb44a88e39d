using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 角色的商店
    /// </summary>
    public class ShopEns : DEntity
    {
        /// <summary>
        /// ShopsConfig.Id
        /// </summary>
        public int ID { get => this.m_Data.QueryInt("ID"); set => this.Set("ID", value); }

        /// <summary>
        /// 当前的商品
        /// </summary>
        public List<int> Goods { get => this.m_Data.QueryIntList("Goods"); set => this.Set("Goods", value); }
    }
}
