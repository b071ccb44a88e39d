/*
 * Adds experience points to a fish entity's FishExp total.
 */
using ETModel;

namespace ETHotfix
{
    public static class FishEnsExtension
    {
        public static void AddFishExp(this FishEns self, int exp)
        {
            self.FishExp += exp;
        }
    }
}
