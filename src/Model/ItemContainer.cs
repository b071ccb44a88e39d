namespace ETModel
{
    /// <summary>
    /// 背包：按道具 id 存放叠放的道具
    /// </summary>
    public class ItemContainer : DContainer<ItemEns>
    {
        public ItemEns GetItem(string index) => this.Get(index);
    }
}
