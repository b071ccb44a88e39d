namespace ETModel
{
    /// <summary>
    /// 队伍类型；同一队伍的几个名字取同一值（GodFall/GodFall1/GodFallA，Boss/BossRise）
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
        MazeBattle = 11,
        Maze = 12,
        HeroPoetryChallenge = 13,
        Challenge = 14,
        Normal = 15,
        Attack = 16,
        ArenaDefence = 17,
        CastleSnatch = 18,
        CrazyAfker = 19,
        God = 20,
        HeroPlay = 21,
        JuLianNiang = 22,
        PVPOffline = 23,
        PlayerBattle = 24,
        RoboteTest = 25,
        SZPVPTeamHero = 26,
        TheHero = 27,
    }
}
