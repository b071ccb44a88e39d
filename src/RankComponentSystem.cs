using ETModel;
using Newtonsoft.Json;
using MongoDB.Driver;

namespace ETHotfix
{
    [ObjectSystem]
    public class RankComponentAwakeSystem : AwakeSystem<RankComponent>
    {
        public override void Awake(RankComponent self)
        {
            RankComponentSystem.Awake(self);
        }
    }
    [ObjectSystem]
    public class RankComponentLoadSystem : LoadSystem<RankComponent>
    {
        public override void Load(RankComponent self)
        {
            RankComponentSystem.Load(self);
        }
    }
}
