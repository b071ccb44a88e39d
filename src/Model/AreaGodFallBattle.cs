/*
 * A plain record of one god-fall battle: each side's guid, name and power, plus the outcome in
 * IsWin.
 */
namespace ETModel
{
    /// <summary>
    /// 神之陨落的一场战斗：进攻方与防守方（guid、名字、战力）与胜负
    /// </summary>
    public class AreaGodFallBattle
    {
        public string Attacker { get; set; }

        public string AtkName { get; set; }

        public long AtkPower { get; set; }

        public string Defender { get; set; }

        public string DefName { get; set; }

        public long DefPower { get; set; }

        public bool IsWin { get; set; }
    }
}
