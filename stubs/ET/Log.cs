// Stand-in for the ET framework core: logging to standard error (standard output carries the command replies).
using System;

namespace ETModel
{
    public static class Log
    {
        private static void Write(string level, object message)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {message}");
        }

        public static void Debug(object message) => Write("DEBUG", message);

        public static void Info(object message) => Write("INFO", message);

        public static void Warning(object message) => Write("WARN", message);

        public static void Error(object message) => Write("ERROR", message);

        public static void Error(Exception e) => Write("ERROR", e);

        public static void Event(object message) => Write("EVENT", message);

        public static void Event(string tag, object message) => Write("EVENT", $"[{tag}] {message}");

        public static void EventRed(object message) => Write("EVENT!", message);
    }
}
