/*
 * Poetry progress kept only as raw data; Clear empties it and marks the entity dirty.
 */
namespace ETModel
{
    /// <summary>
    /// 英雄史诗的进度
    /// </summary>
    public class HeroPoetryInfo : DEntity
    {
        public void Clear()
        {
            this.m_Data.Clear();
            this.SetDirty();
        }
    }
}
