namespace ETModel { public class MarketDraw : Theme { public MarketDraw(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
