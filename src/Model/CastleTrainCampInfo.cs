/*
 * Per-role training camp state kept in entity data under short keys: membership, the current
 * training session, snatch and camp-change counters, and two turntables. Each turntable has a
 * score, a storey and a bit mask of claimed boxes. A session is active while Time is positive, and
 * StopTrain resets all session fields together while counters and turntable progress survive.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 堡垒训练营：加入的服务与阵营，正在进行的训练（座位为 房间*100+座位号），抢夺与转阵营次数，转盘积分与宝箱
    /// </summary>
    public class CastleTrainCampInfo : DEntity
    {
        /// <summary>
        /// A non-zero Service means the role has joined; see IsJoin.
        /// </summary>
        public int Service { get => this.m_Data.QueryInt("svc"); set => this.Set("svc", value); }

        public int Camp { get => this.m_Data.QueryInt("camp"); set => this.Set("camp", value); }

        public bool IsJoin => this.Service != 0;

        /// <summary>
        /// 训练开始时间，0 为不在训练
        /// </summary>
        public long Time { get => this.m_Data.QueryLong("time"); set => this.Set("time", value); }

        /// <summary>
        /// Seat holds room*100 + seat number, e.g. 305 is room 3, seat 5; IsSenior looks up only
        /// the seat number (Seat % 100).
        /// </summary>
        public int Seat { get => this.m_Data.QueryInt("seat"); set => this.Set("seat", value); }

        /// <summary>
        /// Yield bonus fixed for the current session; StopTrain resets it to zero.
        /// </summary>
        public Fix64 Addition { get => this.m_Data.QueryFix64("add"); set => this.Set("add", value); }

        public bool IsDouble { get => this.m_Data.QueryBoolean("up"); set => this.Set("up", value); }

        public bool IsVip { get => this.m_Data.QueryBoolean("vip"); set => this.Set("vip", value); }

        public bool InTrain => this.Time > 0;

        /// <summary>
        /// 坐在高级座位上训练
        /// </summary>
        public bool IsSenior => this.InTrain && (CastleTrainCampHarvestConfigCategory.Instance.Get(this.Seat % 100)?.Senior ?? false);

        /// <summary>
        /// 已用过一次无损（月卡）结束高级训练
        /// </summary>
        public bool Lossless { get => this.m_Data.QueryBoolean("lossless"); set => this.Set("lossless", value); }

        public int SnatchTimes { get => this.m_Data.QueryInt("snatch"); set => this.Set("snatch", value); }

        public int ExtraSnatchTimes { get => this.m_Data.QueryInt("extra"); set => this.Set("extra", value); }

        public int CampTransferTimes { get => this.m_Data.QueryInt("transfer"); set => this.Set("transfer", value); }

        /// <summary>
        /// 初级/超级转盘累计的抽数（宝箱积分）与所在层
        /// </summary>
        public int LowScore { get => this.m_Data.QueryInt("ls"); set => this.Set("ls", value); }

        public int HightScore { get => this.m_Data.QueryInt("hs"); set => this.Set("hs", value); }

        /// <summary>
        /// Storeys read as 1 when never set, unlike the scores, which take no explicit default.
        /// </summary>
        public int LowStorey { get => this.m_Data.QueryInt("lst", 1); set => this.Set("lst", value); }

        public int HightStorey { get => this.m_Data.QueryInt("hst", 1); set => this.Set("hst", value); }

        /// <summary>
        /// The VIP bonus applies only while the domain's fantasy card is active; otherwise it is
        /// zero.
        /// </summary>
        public Fix64 GetVipAddition() => this.Domain.IsInFantasyCard() ? CommonConfig.CastleTrainCampVipAddition : Fix64.zero;

        /// <summary>
        /// Ends the session: clears time, seat, bonus and all three flags, but keeps counters and
        /// turntable progress.
        /// </summary>
        public void StopTrain()
        {
            this.Time = 0;
            this.Seat = 0;
            this.Addition = Fix64.zero;
            this.IsDouble = false;
            this.IsVip = false;
            this.Lossless = false;
        }

        /// <summary>
        /// Base snatch allowance plus extra snatches, e.g. config 3 with ExtraSnatchTimes 2 gives
        /// 5.
        /// </summary>
        public int GetMaxSnatchTimes() => CommonConfig.CastleTrainCampSnatchTimes + this.ExtraSnatchTimes;

        public int GetMaxChangeCampNum() => CommonConfig.CastleTrainCampChangeCampNum;

        /// <summary>
        /// The number of purchases allowed equals the length of the diamond price table.
        /// </summary>
        public int GetBuyBattleNum() => CommonConfig.CastleTrainCampBuyBattleDiamond.Length;

        /// <summary>
        /// The next price is the table entry at the count already bought; callers must keep
        /// ExtraSnatchTimes below GetBuyBattleNum or the indexing throws.
        /// </summary>
        public int GetBuyBattleDiamond() => CommonConfig.CastleTrainCampBuyBattleDiamond[this.ExtraSnatchTimes];

        /// <summary>
        /// 当前层已领的宝箱（按宝箱号的位）
        /// </summary>
        public bool CheckLowBoxFlag(int no) => (this.m_Data.QueryInt("lbox") & (1 << no)) != 0;

        /// <summary>
        /// ORs bit no into the lbox mask, e.g. boxes 0 and 2 claimed give mask 5; no must be 0 to
        /// 31 because C# masks shift counts.
        /// </summary>
        public void SetLowBoxFlag(int no) => this.Set("lbox", this.m_Data.QueryInt("lbox") | (1 << no));

        /// <summary>
        /// Resets every low-turntable box claim at once.
        /// </summary>
        public void ClearLowBoxFlag() => this.Set("lbox", 0);

        /// <summary>
        /// Same bit scheme as the low turntable, but stored in the separate hbox mask.
        /// </summary>
        public bool CheckHightBoxFlag(int no) => (this.m_Data.QueryInt("hbox") & (1 << no)) != 0;

        public void SetHightBoxFlag(int no) => this.Set("hbox", this.m_Data.QueryInt("hbox") | (1 << no));

        public void ClearHightBoxFlag() => this.Set("hbox", 0);

        /// <summary>
        /// Replaces the whole record through Import(null) rather than resetting fields one by one.
        /// </summary>
        public void Clear() => this.Import(null);
    }
}
