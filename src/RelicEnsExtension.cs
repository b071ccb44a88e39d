/*
 * Handles relic levelling, energy that refills over time, draw progress on the role's profile,
 * lookup in the role's relic container, and the role's figure of top relics. Energy is stored as a
 * value plus a BalanceTime and brought current by Balance. GetEnergy calls Balance before reading,
 * and SetLevel calls it before the level changes, so elapsed time is settled under the old level's
 * Period and Capacity. UpdateFigure writes each relic into the figure array as an encoded class id
 * and level.
 */
using System;
using System.Runtime.CompilerServices;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public static class RelicEnsExtension
    {
        public static void SetLevel(this RelicEns self, int level)
        {
            ThemeComponentSystem.AssignBalance(ETModel.SingleComponent<ThemeComponent>.Instance, self.Domain, self.ClassId);
            self.Balance();
            // Floors and FloorsNum restart at zero on every level change, and the figure is
            // rebuilt with the new level afterwards.
            self.Level = level;
            self.Floors = 0;
            self.FloorsNum = 0;
            self.UpdateFigure();
            self.Domain.Player.UpdateRelic();
            TA.LogRelicUpgrade(self);
        }
        public static void CostEnergy(this RelicEns self, int energy)
        {
            self.Energy -= energy;
        }
        #region Relic
        public static void SetRelicProg(this Role self, int value)
        {
            self.Profile.RelicDrawProg = value;
        }
        public static void AddRelicProg(this Role self, int value)
        {
            self.Profile.RelicDrawProg += value;
        }
        #endregion
        /*
            Keeps the figure relics ordered by relic level, highest first.
         */
        public static void UpdateFigure(this RelicEns self)
        {
            Role role = self.Domain;
            int[] figures = role.Figure.Relics;
            if (figures == null)
            {
                // With no figure yet, the relic takes slot 0, and the other two slots stay 0,
                // which the scan below treats as empty.
                figures = new int[3];
                figures[0] = RelicConfig.BuildFigure(self.ClassId, self.Level);
                role.Figure.Relics = figures;
                return;
            }
            int indexSelf = -1;
            int indexChange = -1;
            // Scanning from the end leaves indexChange at the lowest slot that is empty, holds
            // this relic, or holds a relic of lower level, and indexSelf at this relic's lowest
            // slot. Example: [A level 5, B level 2, 0] with this relic C at level 3 gives
            // indexChange 1 and indexSelf -1.
            for (int i = figures.Length - 1; i >= 0; i--)
            {
                int figure = figures[i];
                if (figure == 0)
                {
                    indexChange = i;
                    continue;
                }
                (int classId, int _) = RelicConfig.ParseFigure(figure);
                if (classId == self.ClassId)
                {
                    indexSelf = i;
                    indexChange = i;
                    continue;
                }
                RelicEns relic = role.GetRelic(classId);
                if (relic != null && relic.Level < self.Level)
                {
                    indexChange = i;
                }
            }
            // indexChange stays -1 when no slot is empty, holds this relic, or holds a found relic
            // below this level, and then the figure is left as it is.
            if (indexChange >= 0)
            {
                if (indexSelf >= 0)
                {
                    // Entries between the target slot and the old slot move down one, overwriting
                    // the old copy; without an old copy the last entry drops off. In the example,
                    // B moves to slot 2 and C lands in slot 1, giving [A, C, B].
                    for (int i = indexSelf; i > indexChange; i--)
                    {
                        figures[i] = figures[i - 1];
                    }
                }
                else
                {
                    for (int i = figures.Length - 1; i > indexChange; i--)
                    {
                        figures[i] = figures[i - 1];
                    }
                }
                figures[indexChange] = RelicConfig.BuildFigure(self.ClassId, self.Level);
                role.Figure.Relics = figures;
            }
        }
        #region Container
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RelicEns GetRelic(this Role self, int classId)
        {
            return self.Relics.Query<RelicEns>(classId);
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool HasRelic(this Role self, int classId)
        {
            return self.Relics.Contains(classId);
        }
        #endregion

        #region Attributes
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static int GetEnergy(this RelicEns self)
        {
            self.Balance(-1);
            return self.Energy;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static RelicLevelConfig GetLevelConfig(this RelicEns self)
        {
            return RelicLevelConfigCategory.Instance.GetConfig(self.ClassId, self.Level);
        }
        #endregion
        public static void Balance(this RelicEns self, long now = -1)
        {
            // A negative now means the current game time.
            if (now < 0) { now = DateMgr.Game.Now; }
            TimeFactory factory = new TimeFactory(self.Energy, self.BalanceTime, true);
            RelicLevelConfig levelConfig = self.GetLevelConfig();
            // When the factory's Balance returns a positive result, the refilled energy and its
            // time are stored; otherwise only a changed BalanceTime is written back.
            if (factory.Balance(levelConfig.Period, 1, levelConfig.Capacity, now) > 0)
            {
                self.Energy = factory.Value;
                self.BalanceTime = factory.Time;
            }
            else if (factory.Time != self.BalanceTime)
            {
                self.BalanceTime = factory.Time;
            }
            // The player relic update runs on every balance, even when nothing changed.
            self.Domain.Player.UpdateRelic();
        }

        public static void UpdateWeekly(this RelicContainer self)
        {
            self.Domain.Profile.RelicDrawItem = RelicConfigCategory.Instance.BuildGuardItem(self.Domain);
        }
    }
}
