/*
 * Keeps the chapters recorded in the game world's PassTohne collection: check whether one is
 * recorded, record one, or clear them all.
 */
using ETModel;

namespace ETHotfix
{
    public static class GameWorldSystem
    {
        public static bool CheckPassTohne(this GameWorld self, int chapter)
        {
            return self.PassTohne.Contains(chapter);
        }

        public static void SetPassTohne(this GameWorld self, int chapter)
        {
            self.PassTohne.Add(chapter);
        }

        public static void ClearPassTohne(this GameWorld self)
        {
            self.PassTohne.Clear();
        }
    }
}
