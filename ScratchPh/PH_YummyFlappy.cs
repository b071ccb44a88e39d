namespace ETModel { public class YummyFlappy : Theme { public YummyFlappy(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
