using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 道具与碎片的换算
    /// </summary>
    public class ItemHelper : SingleComponent<ItemHelper>
    {
        /// <summary>
        /// 合成为 item 的碎片 id
        /// </summary>
        public static int GetPieceId(int item)
        {
            return ItemConfigCategory.Instance.GetPiece(item);
        }

        /// <summary>
        /// 碎片合成的道具 id
        /// </summary>
        public static int GetPieceItemId(int piece)
        {
            return ItemConfigCategory.Instance.Get(piece)?.Compound ?? 0;
        }

        /// <summary>
        /// 某品质英雄碎片合成一个英雄所需的数量
        /// </summary>
        public int GetUnitPieceNum(int quality)
        {
            return CommonConfig.UnitPieceNum[quality];
        }
    }
}
