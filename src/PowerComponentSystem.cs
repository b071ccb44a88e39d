/*
 * Registers two static callbacks on PowerModifiableValue, at component awake and again on load:
 * one sets a role's max power to its team's total power, the other hands a unit id to the team's
 * ChainUnitPower.
 */
using ETModel;

namespace ETHotfix
{
    public static class PowerComponentSystem
    {
        public static void Awake(this PowerComponent self)
        {
            PowerModifiableValue.s_ChangeAction = ChainPower;
            PowerModifiableValue.s_ChangeUnitAction = ChainUnitPower;
        }
        /// <summary>
        /// Repeats Awake's assignments so the static delegates are set again on every load, not
        /// only at creation.
        /// </summary>
        public static void Load(this PowerComponent self)
        {
            PowerModifiableValue.s_ChangeAction = ChainPower;
            PowerModifiableValue.s_ChangeUnitAction = ChainUnitPower;
        }
        
        private static void ChainPower(Role role)
        {
            role.SetMaxPower(role.Team.TotalPower.Power);
        }
        private static void ChainUnitPower(Role role, long unitIID)
        {
            role.Team.ChainUnitPower(unitIID);
        }
    }
}
