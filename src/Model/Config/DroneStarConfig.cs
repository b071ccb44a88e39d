/*
 * Maps a drone's star and level to a skill id; GetConfig scans every row and returns the first
 * match, or null when no row has that pair.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 无人机星级技能
    /// </summary>
    public class DroneStarConfig : IConfig
    {
        public int Id { get; set; }
        public int Star;
        public int Level;
        public int Skill;
    }

    public class DroneStarConfigCategory : ConfigCategory<DroneStarConfigCategory, DroneStarConfig>
    {
        public DroneStarConfig GetConfig(int star, int level)
        {
            foreach (DroneStarConfig config in this.Values)
            {
                // Rows are checked in Values order, so a repeated pair resolves to its first row.
                if (config.Star == star && config.Level == level)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
