/*
 * Holds a pool of names and picks one per id.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 名字库：机器人等没有玩家名的对手的名字
    /// </summary>
    public class UserNameLibraryConfig : IConfig
    {
        public int Id { get; set; }
        public string Name;
    }

    public class UserNameLibraryCategory : ConfigCategory<UserNameLibraryCategory, UserNameLibraryConfig>
    {
        /// <summary>
        /// 按编号固定地取一个名字（同一编号总是同一名字）
        /// </summary>
        public string GetRandomName(long id)
        {
            // Copies the rows into an array on each call so they can be indexed.
            UserNameLibraryConfig[] configs = System.Linq.Enumerable.ToArray(this.Values);
            if (configs.Length == 0)
            {
                return string.Empty;
            }
            // Seeding the generator with id is what ties the name to that id; adding or reordering
            // rows can change which name an id receives.
            using (RandomX random = RandomX.Get(id))
            {
                return configs[random.Next(configs.Length)].Name;
            }
        }
    }
}
