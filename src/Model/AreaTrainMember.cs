/*
 * Public mutable fields for one training-camp member. Seat 0 means not training, so Time and the
 * power snapshot only matter while Seat is non-zero.
 */
namespace ETModel
{
    /// <summary>
    /// 训练营成员：阵营，正在训练的座位（0 为不在训练）与开始时间，开始时的战力、月卡、加成与翻倍，守住座位的次数
    /// </summary>
    public class AreaTrainMember
    {
        public long ActorId;

        public int Camp;

        public int Seat;

        public long Time;

        public long Power;

        public bool IsVip;

        public Fix64 Addition;

        public bool IsDouble;

        public int Defends;
    }
}
