/*
 * Draw-theme state kept in theme data: the current pool and the pity counter both read 0 when
 * absent, and each is written through Set.
 */
namespace ETModel
{
    /// <summary>
    /// 限时抽卡：DrawPool 为当前奖池，DrawCount 为距上次出首项的抽数（满 200 必出）
    /// </summary>
    public class IceSnowDraw : Theme
    {
        public IceSnowDraw(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public int DrawPool { get => this.m_Data.QueryInt("DrawPool"); set => this.Set("DrawPool", value); }

        public int DrawCount { get => this.m_Data.QueryInt("DrawCount"); set => this.Set("DrawCount", value); }
    }
}
