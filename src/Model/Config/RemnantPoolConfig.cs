using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 收藏品技能池：开服第 ServerDay 天起、StartTime 之后生效，取生效的最后一个
    /// </summary>
    public class RemnantPoolConfig : IConfig
    {
        public int Id { get; set; }

        public int ServerDay { get; set; }

        public int StartTime { get; set; }
    }

    public class RemnantPoolConfigCategory : ConfigCategory<RemnantPoolConfigCategory, RemnantPoolConfig>
    {
        public RemnantPoolConfig GetPoolConfig(int serverDay, int now)
        {
            return this.Values.Where(c => c.ServerDay <= serverDay && c.StartTime <= now).OrderBy(c => c.Id).LastOrDefault()
                    ?? this.Values.OrderBy(c => c.Id).FirstOrDefault();
        }
    }
}
