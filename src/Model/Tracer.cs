/*
 * Writes debug log lines prefixed with the tracer's name, but only while the Trace setting is on.
 */
namespace ETModel
{
    /// <summary>
    /// 分类跟踪日志，Settings.Trace 打开时输出
    /// </summary>
    public class Tracer
    {
        public static readonly Tracer Area = new Tracer("Area");

        public string Name { get; }

        public Tracer(string name)
        {
            this.Name = name;
        }

        public void Trace(string format, params object[] args)
        {
            if (!App.Options.Settings.Trace)
            {
                return;
            }
            // The setting is checked first, so string.Format runs only when tracing is enabled.
            Log.Debug($"[{this.Name}] {string.Format(format, args)}");
        }
    }
}
