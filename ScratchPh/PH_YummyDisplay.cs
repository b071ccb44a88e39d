namespace ETModel { public class YummyDisplay : Theme { public YummyDisplay(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
