/*
 * Fish record holding only its accumulated experience in the backing data.
 */
namespace ETModel
{
    /// <summary>
    /// 鱼
    /// </summary>
    public class FishEns : DEntity
    {
        public int FishExp { get => this.m_Data.QueryInt("FishExp"); set => this.Set("FishExp", value); }
    }
}
