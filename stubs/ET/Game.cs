// Stand-in for the ET framework core: the process-wide scene and event system.
namespace ETModel
{
    public static class Game
    {
        private static Entity s_Scene;

        public static EventSystem EventSystem { get; private set; } = new EventSystem();

        public static Entity Scene => s_Scene ??= new Entity();

        public static void Close()
        {
            s_Scene?.Dispose();
            s_Scene = null;
            EventSystem = new EventSystem();
        }
    }
}
