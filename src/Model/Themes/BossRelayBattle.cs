namespace ETModel
{
    /// <summary>
    /// Boss 接力：几支队伍轮流打同一个 Boss；LongProgValue2 为最高伤害，ProgValue 为上次伤害
    /// </summary>
    public class BossRelayBattle : BossRiseBattle
    {
        public BossRelayBattle(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }
    }
}
