/*
 * Config rows for lord achievements, each naming a record type and its threshold value; base
 * lookup only.
 */
namespace ETModel
{
    /// <summary>
    /// 领主成就：Record 类型的记录达到 Value 即完成
    /// </summary>
    public class ExerciseRewardConfig : IConfig
    {
        public int Id { get; set; }

        public int Record { get; set; }

        public int Value { get; set; }
    }

    public class ExerciseRewardConfigCategory : ConfigCategory<ExerciseRewardConfigCategory, ExerciseRewardConfig>
    {
    }
}
