/*
 * Runs one round of the quiz theme. GenerateAll draws one question per slot, resets the finish
 * flags and the score, marks the round as playing, and deals the first shuffled option order with
 * a deadline. TryContinue deals the next option order and deadline while questions remain.
 * TryBalance closes the round, pays the reward tier it picks from the configs by score, and
 * submits the score to the ranking. All round state lives in the theme's stored data under string
 * keys.
 */
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 情人节答题：一局按题号从题库各抽一题（Questions），每题选项顺序打乱（RandomList），限时 10 秒（OverTime）；
    /// 结算时按得分发最高的已达成奖励档（Cond 为所需分数），得分进排行
    /// </summary>
    public class ValentineQuestion : Theme
    {
        private const int AnswerTime = 10;

        private static readonly ThemeFlag s_Finish = new ThemeFlag("QuestionFinish");

        public ValentineQuestion(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public int QuestionIndex { get => this.GetInt("QuestionIndex"); set => this.Set("QuestionIndex", value); }

        public int Score { get => this.GetInt("Score"); set => this.Set("Score", value); }

        public int DailyScore { get => this.GetInt("DailyScore"); set => this.Set("DailyScore", value); }

        public int TotalScore { get => this.GetInt("TotalScore"); set => this.Set("TotalScore", value); }

        public long OverTime { get => this.GetLong("OverTime"); set => this.Set("OverTime", value); }

        /// <summary>
        /// 这一局已结算（或未开始）
        /// </summary>
        public bool IsBalanced => !this.m_Data.QueryBoolean("Playing");

        /// <summary>
        /// A stored array may come back as int[] or through QueryIntArray, and an absent key yields
        /// an empty array rather than null.
        /// </summary>
        private int[] GetArray(string key) => this.m_Data.Query(key) as int[] ?? this.m_Data.QueryIntArray(key) ?? new int[0];

        /// <summary>
        /// Question numbers are 1-based, and numbers out of range, including 0, give 0.
        /// </summary>
        public int GetQuestionValue(int index) => index >= 1 && index <= this.GetArray("Questions").Length ? this.GetArray("Questions")[index - 1] : 0;

        public int GetRandomList(int position) => position >= 1 && position <= 4 ? this.GetArray("RandomList")[position - 1] : 0;

        public bool IsQuestionFinish(int index) => s_Finish.Check(this, index);

        public void SetQuestionFinish(int index) => s_Finish.Set(this, index, true);

        public void GenerateAll()
        {
            var category = ThemeQuestionPoolConfigCategory.Instance;
            int max = category.GetMaxIndex(this.ID);
            int[] questions = new int[max];
            for (int i = 1; i <= max; i++)
            {
                questions[i - 1] = RandomX.I.SelectItem(category.GetPool(this.ID, i))?.Id ?? 0;
            }
            this.Set("Questions", questions);
            s_Finish.Clear(this);
            this.QuestionIndex = 1;
            this.Score = 0;
            this.Set("Playing", true);
            // NextQuestion runs last so the first question's options and deadline are set only
            // after the round state has been reset.
            this.NextQuestion();
        }

        private void NextQuestion()
        {
            int[] options = { 1, 2, 3, 4 };
            RandomX.I.Disorder(options);
            this.Set("RandomList", options);
            this.OverTime = DateMgr.Game.Now + AnswerTime;
        }

        /// <summary>
        /// 第 index 题之后还有题：出下一题
        /// </summary>
        public bool TryContinue(int index, int max)
        {
            // With max 5, index 4 deals a new option order and a new deadline and returns true,
            // while index 5 returns false and changes nothing.
            if (index >= max)
            {
                return false;
            }
            this.NextQuestion();
            return true;
        }

        /// <summary>
        /// 结算这一局：force 时随时结算，否则当前题已答或超时才结算
        /// </summary>
        public bool TryBalance(bool force)
        {
            // Without force, a round still playing settles only when its current question is
            // flagged finished or the deadline has passed. A round already settled is never
            // settled twice.
            if (this.IsBalanced || !force && !this.IsQuestionFinish(this.QuestionIndex) && DateMgr.Game.Now < this.OverTime)
            {
                return false;
            }
            this.Set("Playing", false);
            // LastOrDefault takes the last tier, in the configs' order, whose Cond the score
            // meets; with tiers in order 10, 20 and 30, a score of 25 pays the 20 tier.
            ThemeConfig config = this.GetConfigs()?.Values.LastOrDefault(c => this.Score >= c.Cond);
            if (config != null)
            {
                this.Domain.GiveBonus(config.GetBonusInfos(), this.GetConfig().Name);
            }
            SingleComponent<ThemeComponent>.Instance.TryInsertRank(this.Domain, this, this.Score);
            return true;
        }
    }
}
