namespace BattleServer
{
    /// <summary>
    /// 发给战斗服的战斗数据类型（战斗参数 type），取对应战斗类型的值：
    /// 主线关卡（fill 中 cpt、lv 为章与关，敌方取该关配置的队伍）、离线 PvP、挑战（敌方随参数给出）
    /// </summary>
    public enum FightDataType
    {
        FightData_Stage = ETHotfix.BattleType.Normal,
        FightData_PvP = ETHotfix.BattleType.Ladder,
        FightData_Challenge = ETHotfix.BattleType.Tower,
    }
}
