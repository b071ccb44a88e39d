/*
 * Stores a role's summon counters and pity state as ints and one bool under short keys in its
 * DData. The short strings, not the property names, are what saved data holds. Each getter
 * defaults a missing entry to 0 or false, and each setter marks the record dirty through Set. Wish
 * lists sit in a nested bag under "wish", keyed by race.
 */
namespace ETModel
{
    /// <summary>
    /// 角色的召唤累计与保底状态
    /// </summary>
    public class DrawInfo : DEntity
    {
        public int TotalNormalTimes { get => this.m_Data.QueryInt("tnt"); set => this.Set("tnt", value); }

        public int TotalRaceTimes { get => this.m_Data.QueryInt("trt"); set => this.Set("trt", value); }

        /// <summary>
        /// 紫色心愿卡未中时累加的概率
        /// </summary>
        public int DrawWishPurpleProp { get => this.m_Data.QueryInt("wpp"); set => this.Set("wpp", value); }

        public int GuardDimmingRaceTimes { get => this.m_Data.QueryInt("gdrt"); set => this.Set("gdrt", value); }

        /// <summary>
        /// 上次阵营保底给的是材料（下次保底必出英雄）
        /// </summary>
        public bool GuardDimmingRaceMat { get => this.m_Data.QueryBoolean("gdrm"); set => this.Set("gdrm", value); }

        public int ShapeScore { get => this.m_Data.QueryInt("ss"); set => this.Set("ss", value); }

        /// <summary>
        /// 训练营初级/超级转盘：累计抽数、距上次大奖的抽数、已中大奖数
        /// </summary>
        public int CastleTrainCampLowTotal { get => this.m_Data.QueryInt("ctlt"); set => this.Set("ctlt", value); }

        public int CastleTrainCampLowTurnDraw { get => this.m_Data.QueryInt("ctltd"); set => this.Set("ctltd", value); }

        public int CastleTrainCampLowPrizeNum { get => this.m_Data.QueryInt("ctlp"); set => this.Set("ctlp", value); }

        public int CastleTrainCampHightTotal { get => this.m_Data.QueryInt("ctht"); set => this.Set("ctht", value); }

        public int CastleTrainCampHightTurnDraw { get => this.m_Data.QueryInt("cthtd"); set => this.Set("cthtd", value); }

        public int CastleTrainCampHightPrizeNum { get => this.m_Data.QueryInt("cthp"); set => this.Set("cthp", value); }

        /// <summary>
        /// 某阵营（普通召唤为 0）设置的心愿英雄
        /// </summary>
        public int TotalNormalDiamondTimes { get => this.m_Data.QueryInt("tndt"); set => this.Set("tndt", value); }

        public int TotalNormalTokenTimes { get => this.m_Data.QueryInt("tntt"); set => this.Set("tntt", value); }

        public int GuardNormalTimes { get => this.m_Data.QueryInt("gnt"); set => this.Set("gnt", value); }

        public int OrangeSSSNormalTimes { get => this.m_Data.QueryInt("osnt"); set => this.Set("osnt", value); }

        public int DimmingNormalTimes { get => this.m_Data.QueryInt("dnt"); set => this.Set("dnt", value); }

        public int[] GetRaceWishs(int race)
        {
            // The race number becomes the key text, so race 2 reads entry "2". A missing "wish"
            // bag or entry gives null. A stored int[] is returned itself, while other stored
            // forms, such as a JSON-read list, come back as a new array.
            return this.m_Data.QueryData("wish")?.QueryIntArray(race.ToString());
        }
    }
}
