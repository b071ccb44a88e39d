/*
 * Pairs the season progress (Profile) with the member roster (Members); both are created once and
 * never replaced.
 */
namespace ETModel
{
    /// <summary>
    /// 区域服上神之陨落的存档：赛季进度与成员
    /// </summary>
    public class AreaGodFall
    {
        public AreaGodFallProfile Profile { get; } = new AreaGodFallProfile();

        public AreaGodFallMemberContainer Members { get; } = new AreaGodFallMemberContainer();
    }
}
