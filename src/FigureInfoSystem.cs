/*
 * Stores, per race, the chosen hero unit id in RaceHeros, creating that table on first use.
 */
using ETModel;

namespace ETHotfix
{
    public static class FigureInfoSystem
    {
        public static void SetRaceHero(this FigureInfo self, int race, int unitId)
        {
            DData heros = self.RaceHeros ?? new DData();
            heros.SetInt(race.ToString(), unitId);
            self.RaceHeros = heros;
        }
    }
}
