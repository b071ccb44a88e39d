/*
 * Dungeon state: ProgValue2 is the current stage and doubles as the reward group, and the best
 * boss damage is kept as a long.
 */
namespace ETModel
{
    /// <summary>
    /// 嘉年华地下城：逐关（ProgValue2 为当前关）过关领关卡奖励，第 9 关为 Boss，按所选难度（ProgValue）的伤害档领奖，记最高伤害
    /// </summary>
    public class CarnivalDungeon : Theme
    {
        public CarnivalDungeon(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public long MaxDamage { get => this.GetLong("MaxDamage"); set => this.Set("MaxDamage", value); }

        /// <summary>
        /// 当前关卡的奖励组
        /// </summary>
        public int GetGroup() => this.ProgValue2;
    }
}
