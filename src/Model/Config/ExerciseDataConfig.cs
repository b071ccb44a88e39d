/*
 * Config rows for lord exercises, holding only an id and using the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 领主演练
    /// </summary>
    public class ExerciseDataConfig : IConfig
    {
        public int Id { get; set; }
    }

    public class ExerciseDataConfigCategory : ConfigCategory<ExerciseDataConfigCategory, ExerciseDataConfig>
    {
    }
}
