/*
 * Numbers the kinds of team a battle can use; several members are aliases with the same value as
 * another. A switch cannot have both an alias and its target as case labels, and converting a
 * value back to a name gives only one of them.
 */
namespace ETHotfix
{
    /// <summary>
    /// 队伍类型；同一队伍的几个名字取同一值（GodFall/GodFall1/GodFallA，Boss/BossRise，TheHero/HeroPlay）
    /// </summary>
    public enum TeamType
    {
        None = 0,
        MainPVE = 1,
        Battle = 2,
        SplitBattle = 3,
        DefenceAssult = 4,
        Trial = 5,
        ThemeTower = 6,
        BossRise = 7,
        Boss = BossRise,
        GodFall = 8,
        GodFall1 = GodFall,
        GodFallA = GodFall,
        GodFall2 = 9,
        GodFallB = GodFall2,
        GodFall3 = 10,
        GodFallC = GodFall3,
        CrazyAfker = 11,
        MazeBattle = 12,
        Maze = 13,
        HeroPoetryChallenge = 14,
        Challenge = 15,
        Normal = 16,
        ArenaDefence = 17,
        Attack = 18,
        CastleSnatch = 19,
        God = 20,
        HeroPlay = 21,
        JuLianNiang = 22,
        PVPOffline = 23,
        PlayerBattle = 24,
        RoboteTest = 25,
        SZPVPTeamHero = 26,
        /// <summary>
        /// TheHero is declared last but equals HeroPlay (21); it is not a new value after 26.
        /// </summary>
        TheHero = HeroPlay,
    }
}
