namespace ETModel { public class ThemeHeroDraw : Theme { public ThemeHeroDraw(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
