namespace ETModel
{
    /// <summary>
    /// 诸神黄昏
    /// </summary>
    public class GodFallInfo : DEntity
    {
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
