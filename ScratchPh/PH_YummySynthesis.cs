namespace ETModel { public class YummySynthesis : Theme { public YummySynthesis(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
