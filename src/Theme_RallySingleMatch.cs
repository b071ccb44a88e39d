/*
 * Keeps a ladder for each period in a module data map whose keys are rank numbers as strings and
 * whose values are role guids. Sync appends new roles at the bottom, DefeatOpponent moves a
 * challenger up and swaps them with the beaten holder, and the queries read ranks, names, teams
 * and the top model from the same map. All access goes through Data, which is null outside the
 * open period, so every entry point checks for null first.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 本服的集结竞技擂台：名次 → 占据者（RallyMatch 模块）；击败某名次的占据者即取代他（原名次让给对方）
    /// </summary>
    public class Theme_RallySingleMatch : Theme_Rank
    {
        public override void Initialize(ThemesConfig config, bool reload)
        {
            base.Initialize(config, reload);
            this.Module.Start(this);
        }

        /// <summary>
        /// 加入本期的角色排在擂台的末位
        /// </summary>
        public override void Sync(Role role)
        {
            base.Sync(role);
            ThemeModuleData data = this.Data;
            if (data != null && GetRank(data, role.Guid) == 0)
            {
                // The next rank is one past the largest numeric key: keys 1, 2 and 5 give 6, and
                // an empty map gives 0 + 1 = 1, so gaps are never filled here.
                data[(data.Keys.Select(int.Parse).DefaultIfEmpty().Max() + 1).ToString()] = role.Guid;
            }
        }

        private ThemeModule Module => SingleComponent<ThemeComponent>.Instance.GetModule(nameof(RallyMatch));

        /// <summary>
        /// Keyed by theme id and start time, so each period gets a separate ladder.
        /// </summary>
        private ThemeModuleData Data => this.IsOpening() ? this.Module.Get(this.ID, this.StartTime) : null;

        private static string GetGuid(ThemeModuleData data, int rank) => data.QueryString(rank.ToString());

        /// <summary>
        /// A linear scan of the map; FirstOrDefault yields 0 when the guid holds no rank, which
        /// callers treat as not being on the ladder.
        /// </summary>
        private static int GetRank(ThemeModuleData data, string guid) => data.Where(p => (string)p.Value == guid).Select(p => int.Parse(p.Key)).FirstOrDefault();

        /// <summary>
        /// 擂台上的各名次（未开放时为 null）
        /// </summary>
        public async ETTask<List<DData>> GetTopListAsync()
        {
            ThemeModuleData data = this.Data;
            if (data == null)
            {
                return null;
            }
            List<DData> list = new List<DData>();
            // Keys are ordered as numbers, not strings, so "10" comes after "9".
            foreach (KeyValuePair<string, object> pair in data.OrderBy(p => int.Parse(p.Key)))
            {
                string guid = (string)pair.Value;
                // Each name lookup is awaited in turn, one entry at a time.
                list.Add(new DData(DKey.Rank, int.Parse(pair.Key), DKey.Guid, guid, "name", await Api.Figure.GetNameAsync(guid)));
            }
            return list;
        }

        /// <summary>
        /// 某名次占据者的防守阵容（对手）
        /// </summary>
        public async ETTask<DData> GetTeamAsync(int rank)
        {
            ThemeModuleData data = this.Data;
            string guid = data == null ? null : GetGuid(data, rank);
            if (guid == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            return new DData(DKey.Opponent, await Api.Player.GetTeamAsync(guid, TeamType.ArenaDefence));
        }

        public string DefeatOpponent(string guid, int rank, string opponent)
        {
            ThemeModuleData data = this.Data;
            if (data == null || rank <= 0)
            {
                return "Activity_Over";
            }
            string holder = GetGuid(data, rank);
            // If a different role now holds the rank, the result is rejected. An empty rank
            // (holder null) is accepted.
            if (holder != null && holder != opponent)
            {
                return "Rally_Match_Changed";
            }
            int old = GetRank(data, guid);
            // A ranked challenger may only move up: old 5 attacking rank 3 passes, while old 3
            // attacking rank 5 (or rank 3) fails. A challenger with no rank (old 0) may take any
            // rank.
            if (old > 0 && old <= rank)
            {
                return "Data_Error";
            }
            // Swap example: the challenger at 5 beats the holder of 3, giving 3 → challenger and 5
            // → holder. If the challenger had no rank, the holder is overwritten and keeps no
            // entry in the map.
            data[rank.ToString()] = guid;
            if (old > 0)
            {
                if (holder != null)
                {
                    data[old.ToString()] = holder;
                }
                else
                {
                    // An empty target rank leaves nobody to move down, so the challenger's old
                    // slot is dropped, leaving a gap.
                    data.Remove(old.ToString());
                }
            }
            // Null means success; any other return value is an error key.
            return null;
        }

        public async ETTask<int> QueryRankAsync(string guid)
        {
            ThemeModuleData data = this.Data;
            return data == null ? 0 : GetRank(data, guid);
        }

        /// <summary>
        /// 第一名的形象
        /// </summary>
        public async ETTask<DData> GetTopModelAsync()
        {
            string guid = this.Data == null ? null : GetGuid(this.Data, 1);
            return guid == null ? null : await Api.Figure.GetAsync(guid);
        }
    }
}
