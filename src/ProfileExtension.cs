/*
 * Resets profile counters at login and keeps a role's best hero power per race and across the zone
 * up to date. TrySetMaxHeroPower only ever raises stored records, and it compares the zone record
 * only after a race record is beaten.
 */
using ETModel;

namespace ETHotfix
{
    public static class ProfileExtension
    {
        public static void Balance(this SerProfileInfo self)
        {

        }
        public static void Login(this SerProfileInfo self)
        {
            // Login clears the diamond gain and use counters. A present "_cp" entry is removed
            // once, and on that login the domain's CreateTime is set to the current game time.
            self.GainDiamond = 0;
            self.UseDiamond = 0;
            if (self.Contains("_cp"))
            {
                self.Remove("_cp");
                self.Domain.CreateTime = DateMgr.Game.Now;
            }
        }
        public static void TrySetMaxHeroPower(this Role self,UnitEns unit)
        {
            if (unit.Type != (int)ETModel.EnumUnitType.Hero) return;
            int unitId = unit.UnitId;
            long power = unit.Power;
            UnitConfig config = UnitConfigCategory.Instance.Get(unitId);
            if (config == null || !config.IsHero) return;
            int race = (int)config.UnitRace;
            SerProfileInfo profile = self.SerProfile;
            // The race rank power, the figure's race hero and the race rank dirty flag change
            // together; an equal power changes nothing.
            if (power > profile.GetRankHeroPower(race))
            {
                profile.SetRankHeroPower(race, power);
                self.Figure.SetRaceHero(race, unitId);
                self.SetHeroPowerRankDirty(race);
                if (power > profile.RankZoneHeroPower)
                {
                    profile.RankZoneHeroPower = power;
                    self.Figure.ZoneHero = unitId;
                    self.SetActionDirty((int)DirtyAction.Figure);
                }
            }
        }
    }
}
