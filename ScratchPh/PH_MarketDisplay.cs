namespace ETModel { public class MarketDisplay : Theme { public MarketDisplay(ThemeContainer c, string i, DData d) : base(c, i, d) {} } }
