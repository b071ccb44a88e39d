namespace ETModel { public class YummyDraw : Theme { public YummyDraw(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
