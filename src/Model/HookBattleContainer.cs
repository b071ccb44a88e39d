namespace ETModel
{
    /// <summary>
    /// 角色的挂机战斗，按战斗类型为键
    /// </summary>
    public class HookBattleContainer : DContainer<HookBattleEns>
    {
    }
}
