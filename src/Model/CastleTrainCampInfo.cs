namespace ETModel
{
    /// <summary>
    /// 堡垒训练营
    /// </summary>
    public class CastleTrainCampInfo : DEntity
    {
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
