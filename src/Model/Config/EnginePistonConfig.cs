/*
 * Config rows giving the piston and diamond reward for reaching each fortress level; the category
 * uses only the base lookup.
 */
namespace ETModel
{
    /// <summary>
    /// 堡垒升到 Id 级时奖励的活塞与钻石
    /// </summary>
    public class EnginePistonConfig : IConfig
    {
        public int Id { get; set; }

        public int Piston { get; set; }

        public int Diamond { get; set; }
    }

    public class EnginePistonConfigCategory : ConfigCategory<EnginePistonConfigCategory, EnginePistonConfig>
    {
    }
}
