namespace ETModel { public class SpringOutingWish : Theme { public SpringOutingWish(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
