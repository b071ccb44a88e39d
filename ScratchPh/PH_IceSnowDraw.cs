namespace ETModel { public class IceSnowDraw : Theme { public IceSnowDraw(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
