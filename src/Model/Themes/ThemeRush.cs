namespace ETModel
{
    /// <summary>
    /// 城堡冲刺：消耗活动道具按 CastleRushConfig 的权重抽奖，累计个人进度与全服进度（ThemeRush 模块）
    /// </summary>
    public class ThemeRush : Theme
    {
        public ThemeRush(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }
    }
}
