namespace ETHotfix
{
    /// <summary>
    /// 战斗类型
    /// </summary>
    public enum BattleType
    {
        None = 0,
        Normal = 1,
        Ladder = 2,
        Tower = 3,
        SecretMap = 4,
        DailyBoss = 5,
        RaceTower = 6,
        Lode = 7,
        Trial = 8,
        ThemeHero = 9,
        CarnivalDungeon = 10,
        ThemeDisplay = 11,
        ExercisePve = 12,
        ExercisePvp = 13,
        Duel = 14,
        LegionWar = 15,
        LegionWarRaid = 16,
        RallyMatch = 17,
        Abyss = 18,
        Arena = 19,
        GodFall = 20,
        LegionBoss = 21,
        KuroshioJoy = 22,
        Kuroshio = 23,
        CarnivalDungeonBoss = 24,
        BossRise = 25,
        BossRelay = 26,
        Explore = 27,
        Expedition = 28,
        ExpeditionDef = 29,
        Banner = 30,
        BannerGmae = 31,
        BannerTreasure = 32,
        CastlePeak = 33,
        GodRegion = 34,
        TohnoTower = 35,
        ThemeBoss = 36,
        ThemeHeroPVP = 37,
        CastleTrainCamp = 38,
    }
}
