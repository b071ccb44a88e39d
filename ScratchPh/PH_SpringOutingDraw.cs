namespace ETModel { public class SpringOutingDraw : Theme { public SpringOutingDraw(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
