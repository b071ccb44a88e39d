/*
 * Extension helpers for theme modules, rally rush betting and boss data. Each RallyRush helper
 * first looks up the theme's working data and does nothing, or returns 0 or null, when there is
 * none. Bets are kept per role as an int array keyed by the role's Guid. ThemeBossData converts to
 * and from a DData record.
 */
namespace ETHotfix
{
	using System;
	using System.Collections.Generic;
	using ETModel;
	public static class ThemeModuleSystem
    {
        #region 公共方法
        public static void Start(this ThemeModule self, IThemeHandler handler)
        {
            self.Start(handler.ID, handler.StartTime);
        }

        public static void Stop(this ThemeModule self, IThemeHandler handler)
        {
            self.Stop(handler.ID);
        }

        /// <summary>
        /// Matches on both ID and StartTime, so only data for the handler's current start is
        /// cleared; missing data is ignored.
        /// </summary>
        public static void Clear(this ThemeModule self, IThemeHandler handler)
        {
            var data = self.Get(handler.ID, handler.StartTime);
            data?.Clear();
        }
        #endregion

        #region RallyRushData
        public static void SetBetting(this RallyRushModule self, Role role, Theme theme, int round, int value)
        {
            var data = self.GetWorking(theme.ID);
            if (data != null)
            {
                var array = data.GetIntArray(role.Guid);
                if (array == null)
                {
                    // A role's first bet creates a six-int array whose slot 0 captures
                    // theme.ProgValue2 at that moment; later bets keep that value.
                    array = new int[6];
                    array[0] = theme.ProgValue2;
                }
                // Slot 1 is restamped with the game time on every bet.
                array[1] = DateMgr.Game.Now;
                var fragment = new FragmentArray32(array, 2, 4);
                fragment.Set(round, value);
                // Writing the array back is required because it may have just been created and not
                // yet be stored.
                data.Set(role.Guid, array);
            }
        }

        public static void SetBetting(this RallyRushModule self, Role role, Theme theme, int[] votes)
        {
            var data = self.GetWorking(theme.ID);
            if (data != null)
            {
                var array = data.GetIntArray(role.Guid);
                if (array == null)
                {
                    array = new int[6];
                    array[0] = theme.ProgValue2;
                }
                array[1] = DateMgr.Game.Now;
                // Both views are built over their arrays so CopyTo can move the votes into the
                // role's array through the target view.
                var source = new FragmentArray32(votes, 4);
                var target = new FragmentArray32(array, 2, 4);
                source.CopyTo(ref target);
                data.Set(role.Guid, array);
            }
        }

        public static void Balance(this RallyRushModule self, Role role, int themeId, long time, int score)
        {
            var data = self.GetWorking(themeId);
            if (data != null)
            {
                var theme = role.GetTheme(themeId) as RallyRush;
                // The StartTime check ignores results from another run of the theme; a balance
                // carrying an older time leaves progress unchanged.
                if (theme != null && theme.StartTime == time)
                {
                    theme.ProgValue += 1;
                    theme.ProgValue2 += score;
                    theme.JoinTimes++;
                }
            }
        }

        public static int GetMatchSeed(this RallyRushModule self, int themeId, int round)
        {
            // Rounds are 1-based: round 3 with five seeds returns seeds[2], while round 31 or a
            // round past the seed count returns 0.
            if (round > 30) return 0;
            var data = self.GetWorking(themeId);
            if (data == null) return 0;
            var seeds = data.Seeds;
            if (seeds == null || seeds.Length < round) return 0;
            return seeds[round - 1];
        }

        public static int[] GetMatchSeed(this RallyRushModule self, int themeId)
        {
            var data = self.GetWorking(themeId);
            return data?.Seeds;
        }
        #endregion

        #region ThemeBossData
        public static DData ExportData(this ThemeBossData self)
        {
            DData data = new DData(7);
            data.SetInt("id", self.ThemeId);
            data.SetLong("version", self.StartTime);
            data.SetInt("step", self.Stage);
            data.SetLong("time", self.ServerTime);
            data.SetLong("damage", self.Damage);
            data.SetLong("target", self.TargetDamage);
            return data;
        }

        /// <summary>
        /// Only step, time, damage and target are read back; id and version from ExportData are not
        /// imported.
        /// </summary>
        public static bool ImportData(this ThemeBossData self, DData data)
        {
            bool dirty = false;
            // The non-short-circuiting |= makes every TrySet run even after one has already
            // reported a change.
            dirty |= self.TrySetInt(data, "step");
            dirty |= self.TrySetLong(data, "time");
            dirty |= self.TrySetLong(data, "damage");
            dirty |= self.TrySetLong(data, "target");
            return dirty;
        }
        #endregion
    }
}
