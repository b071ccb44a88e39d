/*
 * A reward entry exported to DData. Create fills the id and amount, and CreateEquip also sets star
 * and level with an amount of 1.
 */
namespace ETModel
{
    /// <summary>
    /// 发给客户端的一条获得记录；IID 非 0 时是一件实例（装备、纹章等）
    /// </summary>
    public class RewardInfo
    {
        public long IID { get; set; }

        public int ClassId { get; set; }

        public int Amount { get; set; }

        public int Star { get; set; }

        public int Level { get; set; }

        public static RewardInfo Create(long iid, int classId, int amount)
        {
            return new RewardInfo { IID = iid, ClassId = classId, Amount = amount };
        }

        public static RewardInfo CreateEquip(long iid, int classId, int star, int level)
        {
            return new RewardInfo { IID = iid, ClassId = classId, Amount = 1, Star = star, Level = level };
        }

        public DData Export()
        {
            // ID and Num are always written; IID, Star and Level appear only when set. For
            // example, Create(0, 1001, 5).Export() gives just ID 1001 and Num 5.
            DData data = new DData("ID", this.ClassId, "Num", this.Amount);
            if (this.IID != 0)
            {
                data.Set("IID", this.IID);
            }
            if (this.Star > 0)
            {
                data.Set("Star", this.Star);
            }
            if (this.Level > 0)
            {
                data.Set("Level", this.Level);
            }
            return data;
        }
    }
}
