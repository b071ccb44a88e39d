/*
 * Builds and copies a role's teams inside its team container. Teams are keyed by their number as a
 * string, and TeamConfig.GetTeam turns a team type into that number. Creating, copying from the
 * main PvE team, and copying from the offline PvP team all go through CopySlots. CopySlots
 * replaces the slot map and shape and marks the team dirty, and copying from a missing or
 * identical team changes nothing.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 队伍的建立与复制
    /// </summary>
    public static class TeamContainerSystem
    {
        public static TeamEns GetTeam(this Role self, int teamNo) => self.Teams.Get(teamNo);

        public static TeamEns GetTeam(this Role self, TeamType teamType) => self.Teams.Get(TeamConfig.GetTeam(teamType));

        public static TeamEns GetTeam(this Player self, int teamNo) => self.Role.GetTeam(teamNo);

        public static TeamEns GetTeam(this Player self, TeamType teamType) => self.Role.GetTeam(teamType);

        /// <summary>
        /// The lookup uses the string form of the number, because that is how teams are keyed.
        /// </summary>
        public static bool ExistTeam(this Role self, int teamNo) => self.Teams.Contains(teamNo.ToString());

        /// <summary>
        /// 新建一支队伍；fromPve 时照主队伍布阵
        /// </summary>
        public static TeamEns Create(this TeamContainer self, int teamNo, bool fromPve = true)
        {
            // The new team starts with null initial data.
            TeamEns team = (TeamEns)self.New(teamNo.ToString(), null);
            if (fromPve)
            {
                team.CopySlots(self.Get(TeamConfig.GetTeam(TeamType.MainPVE)));
            }
            return team;
        }

        /// <summary>
        /// 照主队伍布阵（没有这支队伍就新建）；link 时此后出战跟随主队伍
        /// </summary>
        public static TeamEns CopyFromPve(this TeamContainer self, int teamNo, bool link = false)
        {
            // Create is called with fromPve false because the copy follows on the next lines.
            TeamEns team = self.Get(teamNo) ?? self.Create(teamNo, false);
            int pveNo = TeamConfig.GetTeam(TeamType.MainPVE);
            team.CopySlots(self.Get(pveNo));
            // A value of 0 clears any link when link is false.
            team.LinkTeam = link ? pveNo : 0;
            return team;
        }

        /// <summary>
        /// 照 PvP 队伍（离线 PvP 队伍，没有时为主队伍）布阵；useCache 时已有的队伍直接用
        /// </summary>
        public static TeamEns CopyFromPvp(this TeamContainer self, TeamType teamType, bool useCache = false)
        {
            int teamNo = TeamConfig.GetTeam(teamType);
            TeamEns team = self.Get(teamNo);
            // With useCache, an existing team is returned untouched; otherwise it is overwritten.
            if (team != null && useCache)
            {
                return team;
            }
            team ??= self.Create(teamNo, false);
            // This falls back to the main PvE team when there is no offline PvP team; if neither
            // exists, the slots stay as they are.
            team.CopySlots(self.Get(TeamConfig.GetTeam(TeamType.PVPOffline)) ?? self.Get(TeamConfig.GetTeam(TeamType.MainPVE)));
            return team;
        }

        public static void Drop(this TeamContainer self, int teamNo)
        {
            self.Remove(teamNo.ToString());
        }

        private static void CopySlots(this TeamEns self, TeamEns from)
        {
            // Copying a team onto itself would clear the map before reading it, so that case
            // returns early.
            if (from == null || from == self)
            {
                return;
            }
            // Old placements are cleared so that units absent from the source leave this team.
            self.IID2Slot.Clear();
            foreach (KeyValuePair<long, int> pair in from.IID2Slot)
            {
                self.IID2Slot[pair.Key] = pair.Value;
            }
            // Only the slots and the shape are copied.
            self.Shape = from.Shape;
            self.SetDirty();
        }
    }
}
