/*
 * Plain seat row for training camp rooms, one per seat id, read through the base category's id
 * lookup with no extra indexing.
 */
namespace ETModel
{
    /// <summary>
    /// 训练营每个房间的座位（Id 为座位号）：高级座位，每轮收获的积分（1135）与道具（1136），
    /// 开始时是否有机器人占着，被抢夺时抢走的百分比
    /// </summary>
    public class CastleTrainCampHarvestConfig : IConfig
    {
        public int Id { get; set; }

        public bool Senior { get; set; }

        public int Score { get; set; }

        public int Item { get; set; }

        public bool Robot { get; set; }

        public int Snatch { get; set; }
    }

    public class CastleTrainCampHarvestConfigCategory : ConfigCategory<CastleTrainCampHarvestConfigCategory, CastleTrainCampHarvestConfig>
    {
    }
}
