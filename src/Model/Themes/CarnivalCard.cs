/*
 * A card-matching theme. Generate deals a shuffled deck of pairs and starts a fresh round timer
 * only when the level changes. Play marks cards finished by 1-based position. TryContinue redeals
 * on the same level while time remains. TryBalance ends the round, raises ProgValue, grants that
 * level's bonus and ranks level 3 scores. Level is the shared switch: a non-zero value means a
 * round is in progress.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 嘉年华翻牌：第 1、2 关各玩一次解锁下一关，第 3 关限次数、可连续开新牌局；
    /// 一局有 CarnivalCardLevelNum[关] 张牌（成对的卡池 id），限时 CarnivalCardLevelTime[关] 秒，计时牌加时；
    /// 结算（TryBalance）发该关的奖励档（No 为关卡），第 3 关的得分进排行
    /// </summary>
    public class CarnivalCard : Theme
    {
        /// <summary>
        /// Finished flags are keyed by 1-based card position and cleared on every deal.
        /// </summary>
        private static readonly ThemeFlag s_Finish = new ThemeFlag("CardFinish");

        /// <summary>
        /// The daily and total counters are keyed by card type; nothing shown here resets them.
        /// </summary>
        private static readonly ThemeFlag s_DailyCard = new ThemeFlag("DailyCard");

        private static readonly ThemeFlag s_TotalCard = new ThemeFlag("TotalCard");

        public CarnivalCard(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// 进行中的关卡，0 为已结算
        /// </summary>
        public int Level { get => this.GetInt("Level"); set => this.Set("Level", value); }

        public int Score { get => this.GetInt("Score"); set => this.Set("Score", value); }

        public int DailyScore { get => this.GetInt("DailyScore"); set => this.Set("DailyScore", value); }

        public int TotalScore { get => this.GetInt("TotalScore"); set => this.Set("TotalScore", value); }

        public int SerialTimes { get => this.GetInt("SerialTimes"); set => this.Set("SerialTimes", value); }

        public int MaxSerialTimes { get => this.GetInt("MaxSerialTimes"); set => this.Set("MaxSerialTimes", value); }

        public int OverTime { get => this.GetInt("OverTime"); set => this.Set("OverTime", value); }

        /// <summary>
        /// An int[] is reused directly, and any other stored form is converted. With no cards the
        /// result is empty, so card values read 0 and IsAllFinish is true.
        /// </summary>
        private int[] Cards => this.m_Data.Query("Cards") as int[] ?? this.m_Data.QueryIntArray("Cards") ?? new int[0];

        /// <summary>
        /// 可以开始的关卡：通过的关（ProgValue）的下一关，第 3 关可重复
        /// </summary>
        public int GetNextLevel() => System.Math.Min(this.ProgValue + 1, 3);

        public bool IsBalanced() => this.Level == 0;

        public void Generate(int level)
        {
            // Only count / 2 pairs are dealt, so an odd count drops one card. Example: 7 gives 3
            // pairs, 6 cards.
            int count = CommonConfig.CarnivalCardLevelNum[level];
            List<int> cards = new List<int>();
            List<CarnivalCardPoolConfig> pool = CarnivalCardPoolConfigCategory.Instance.Values.ToList();
            for (int i = 0; i < count / 2; i++)
            {
                // Pool ids are picked independently and can repeat, so one id may appear in more
                // than one pair.
                int id = RandomX.I.SelectItem(pool).Id;
                cards.Add(id);
                cards.Add(id);
            }
            RandomX.I.Disorder(cards);
            this.Set("Cards", cards.ToArray());
            // Flags are cleared so the new deck starts with no finished cards.
            s_Finish.Clear(this);
            // A redeal on the same level, as TryContinue does, keeps score, streak and deadline;
            // only a level change resets them.
            if (this.Level != level)
            {
                this.Level = level;
                this.Score = 0;
                this.SerialTimes = 0;
                this.OverTime = DateMgr.Game.Now + CommonConfig.CarnivalCardLevelTime[level];
            }
        }

        /// <summary>
        /// Positions are 1-based, and anything outside 1..Length reads 0.
        /// </summary>
        public int GetCardValue(int index) => index >= 1 && index <= this.Cards.Length ? this.Cards[index - 1] : 0;

        public bool IsCardFinish(int index) => s_Finish.Check(this, index);

        public void SetCardFinish(int index) => s_Finish.Set(this, index, true);

        public void TryAddTime(int seconds)
        {
            // Extra time only extends a round that has not expired.
            if (DateMgr.Game.Now < this.OverTime)
            {
                this.OverTime += seconds;
            }
        }

        public void AddDailyCardNum(int type, int num) => s_DailyCard.Add(this, type, num);

        public void AddTotalCardNum(int type, int num) => s_TotalCard.Add(this, type, num);

        private bool IsAllFinish() => s_Finish.TotalTrue(this, this.Cards.Length) >= this.Cards.Length;

        /// <summary>
        /// 第 3 关翻完且未超时：开一局新牌继续
        /// </summary>
        public bool TryContinue()
        {
            // Needs every card finished and time still left; the new deck then keeps the running
            // score.
            if (!this.IsAllFinish() || DateMgr.Game.Now >= this.OverTime)
            {
                return false;
            }
            this.Generate(this.Level);
            return true;
        }

        /// <summary>
        /// 结算进行中的一局：force 时随时结算，否则翻完或超时才结算
        /// </summary>
        public bool TryBalance(bool force)
        {
            // && binds tighter than ||, so this refuses when already balanced, or when not forced
            // and the round is neither finished nor timed out.
            if (this.IsBalanced() || !force && !this.IsAllFinish() && DateMgr.Game.Now < this.OverTime)
            {
                return false;
            }
            int level = this.Level;
            // Zeroing Level before the rewards makes a repeated TryBalance return false.
            this.Level = 0;
            // ProgValue keeps the highest level passed. Example: balancing level 2 after 3 leaves
            // it at 3.
            if (level > this.ProgValue)
            {
                this.ProgValue = level;
            }
            ThemeConfig config = this.GetConfig(level);
            if (config != null)
            {
                this.Domain.GiveBonus(config.GetBonusInfos(), this.GetConfig().Name);
            }
            // Only level 3 is ranked, using Score accumulated across every continued deck of that
            // round.
            if (level == 3)
            {
                SingleComponent<ThemeComponent>.Instance.TryInsertRank(this.Domain, this, this.Score);
            }
            return true;
        }
    }
}
